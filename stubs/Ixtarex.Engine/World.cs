// Stand-in of the Ixtarex engine: a world, its objects and its frame loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Ixtarex.Engine
{
    public enum PlayMode
    {
        Stopped,
        Playing
    }

    public class PlayModeChangedEventArgs : EventArgs
    {
        public PlayMode PlayMode { get; }

        public PlayModeChangedEventArgs(PlayMode playMode)
        {
            PlayMode = playMode;
        }
    }

    public class Camera
    {
        public Vector3 FrontVector { get; set; } = new Vector3(0, 0, 1);

        public Vector3 UpVector { get; set; } = new Vector3(0, 1, 0);
    }

    public class SceneComponents
    {
        private readonly List<GameObject> m_objects;

        internal SceneComponents(List<GameObject> objects)
        {
            m_objects = objects;
        }

        public IEnumerable<Component> AllComponents
        {
            get { return m_objects.SelectMany(o => o.Components).ToList(); }
        }
    }

    /// <summary>
    /// A synchronization context whose posts run when its owner calls <see cref="RunPosts"/>.
    /// </summary>
    public class FrameContext : SynchronizationContext
    {
        private readonly Queue<Action> m_posts = new Queue<Action>();

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (m_posts)
            {
                m_posts.Enqueue(() => callback(state));
            }
        }

        public void RunPosts()
        {
            while (true)
            {
                Action l_post;
                lock (m_posts)
                {
                    if (m_posts.Count == 0)
                    {
                        return;
                    }
                    l_post = m_posts.Dequeue();
                }
                l_post();
            }
        }
    }

    public class World
    {
        private readonly List<GameObject> m_objects = new List<GameObject>();
        private PlayMode m_playMode = PlayMode.Stopped;

        public bool Headless { get; }

        public bool Running { get; private set; }

        public SceneComponents SceneComponents { get; }

        public Time DeltaTime { get; private set; }

        public FrameContext Context { get; } = new FrameContext();

        public Camera MainCamera { get; } = new Camera();

        public event EventHandler<PlayModeChangedEventArgs> PlayModeChanged;

        public World(bool headless)
        {
            Headless = headless;
            SceneComponents = new SceneComponents(m_objects);
        }

        public PlayMode PlayMode
        {
            get { return m_playMode; }
            set
            {
                m_playMode = value;
                PlayModeChanged?.Invoke(this, new PlayModeChangedEventArgs(value));
            }
        }

        public T GetApplicationSystem<T>() where T : class
        {
            return GameApplication.Instance.GetSystem<T>();
        }

        /// <summary>
        /// Adds the object; when the world runs, its components are created, activated and started at once.
        /// </summary>
        public void Add(GameObject gameObject)
        {
            gameObject.Added = true;
            m_objects.Add(gameObject);
            if (Running)
            {
                BringUp(gameObject.Components.ToList());
            }
        }

        internal void BringUp(IList<Component> components)
        {
            foreach (var l_component in components)
            {
                l_component.Create();
            }
            foreach (var l_component in components)
            {
                l_component.Activate();
            }
            foreach (var l_component in components)
            {
                l_component.Start();
            }
        }

        /// <summary>
        /// Creates, activates and starts the components of every object, each step for all of them in turn.
        /// </summary>
        public void Start()
        {
            BringUp(SceneComponents.AllComponents.ToList());
            Running = true;
        }

        /// <summary>
        /// One frame: the posts, then OnPostUpdate of the active components, then OnEditorUpdate in the editor.
        /// </summary>
        public void Update(float seconds)
        {
            DeltaTime = new Time(seconds);
            Context.RunPosts();

            var l_components = SceneComponents.AllComponents.Where(c => c.Active).ToList();
            foreach (var l_component in l_components)
            {
                l_component.OnPostUpdate();
            }

            if (MainLoop.IsEditor)
            {
                foreach (var l_component in l_components)
                {
                    l_component.OnEditorUpdate();
                }
            }
        }

        public void Destroy(GameObject gameObject)
        {
            foreach (var l_component in gameObject.Components.AsEnumerable().Reverse())
            {
                l_component.Destroy();
            }
            m_objects.Remove(gameObject);
        }

        /// <summary>
        /// Deactivates, stops and destroys every object, the last made first.
        /// </summary>
        public void Destroy()
        {
            foreach (var l_object in m_objects.AsEnumerable().Reverse().ToList())
            {
                Destroy(l_object);
            }
            Running = false;
        }
    }
}
