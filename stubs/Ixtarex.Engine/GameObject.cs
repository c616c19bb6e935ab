// Stand-in of the Ixtarex engine: a game object of a world.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Ixtarex.Engine
{
    public class GameObject
    {
        private readonly List<Component> m_components = new List<Component>();

        public string Name { get; }

        public World World { get; }

        public Vector3 WorldPosition { get; set; }

        public Vector3 Front { get; set; } = new Vector3(0, 0, 1);

        public Vector3 Up { get; set; } = new Vector3(0, 1, 0);

        internal List<Component> Components
        {
            get { return m_components; }
        }

        internal bool Added { get; set; }

        /// <summary>
        /// Makes the object in its world; <see cref="World.Add"/> then brings its components up.
        /// </summary>
        public GameObject(World world, string name)
        {
            Name = name;
            World = world;
        }

        /// <summary>
        /// Adds a component, created, activated and started at once when the object is in a running world. A
        /// component marked [KeepInHeadlessMode(false)] is not added in a headless world: null is returned.
        /// </summary>
        public T AddComponent<T>(T component) where T : Component
        {
            var l_keep = component.GetType().GetCustomAttribute<KeepInHeadlessModeAttribute>();
            if (World.Headless && l_keep != null && !l_keep.Keep)
            {
                return null;
            }

            component.GameObject = this;
            m_components.Add(component);
            if (Added && World.Running)
            {
                World.BringUp(new Component[] { component });
            }

            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetComponents<T>() where T : class
        {
            return m_components.OfType<T>();
        }
    }
}
