/*
 * Registers a framework listener in the scene's first audio context and keeps it in sync with the
 * game object. OnStart sends the game object's position with the main camera's front and up
 * vectors. From then on OnPostUpdate sends position, the game object's own front and up, and an
 * averaged velocity every frame. m_id holds ulong.MaxValue while no listener exists, and all
 * pushes are skipped then.
 */
using System.Linq;
using System.ComponentModel;

using Ixtarex.Engine;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioListener")]
    [KeepInHeadlessMode(false)]
    class AudioListenerComponent : Component
    {
        protected ulong m_id = ulong.MaxValue;
        /// <summary>
        /// Fed the position each post update. It is reset on create and on every activation.
        /// </summary>
        protected VssVelocity m_velocity = new VssVelocity();                        

        /// <summary>
        /// Last pose sent to the framework, refreshed before each send.
        /// </summary>
        private Vector3 position = new Vector3();
        private Vector3 front = new Vector3();
        private Vector3 up = new Vector3();

        [Browsable(false)]
        public int VelocityFrameCount
        {
            get
            {
                return m_velocity.AverageFrameCount;
            }

            set
            {
                m_velocity.AverageFrameCount = value;
            }
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            var context = GameObject.World.SceneComponents.AllComponents.OfType<AudioContextComponent>().FirstOrDefault();

            ulong listener;
            // A return of zero means the listener was created. Otherwise, or without any context,
            // m_id stays ulong.MaxValue.
            if (context != null &&
                VoxSoundSystemFramework.CreateListener(out listener, context.Id) == 0)
            {
                m_id = listener;
            }
            
            m_velocity.Reset();
        }

        protected override void OnDestroy()
        {
            // In a headless world neither the listener nor the base OnDestroy is run.
            if(World.Headless) { }
            else
            {
                DestroyListener();

                base.OnDestroy();
            }
        }

        protected void DestroyListener()
        {
            if(m_id != ulong.MaxValue)
            {
                // The id is reset after destroying so repeated calls do nothing.
                VoxSoundSystemFramework.DestroyListener(m_id);

                m_id = ulong.MaxValue;
            }
            else { }
        }

        public override void OnStart()
        {
            position = GameObject.WorldPosition;
            // Orientation at start comes from the main camera, while later updates use the game
            // object's own Front and Up.
            front = World.MainCamera.FrontVector;
            up = World.MainCamera.UpVector;

            if (m_id != ulong.MaxValue)
            {
                VoxSoundSystemFramework.SetListenerPosition(m_id, position.X, position.Y, position.Z);
                VoxSoundSystemFramework.SetListenerOrientation(m_id, front.X, front.Y, front.Z, up.X, up.Y, up.Z);
            }

            base.OnStart();
        }

        public override void OnStop()
        {
            base.OnStop();
        }

        public override void OnActivate()
        {
            base.OnActivate();
            // Every activation clears the velocity history.
            m_velocity.Reset();
        }

        public override void OnPostUpdate()
        {
            base.OnPostUpdate();

            if (m_id == ulong.MaxValue)
            {
                return;
            }
            else
            {
                position = GameObject.WorldPosition;
                front = GameObject.Front;
                up = GameObject.Up;

                VoxSoundSystemFramework.SetListenerPosition(m_id, position.X, position.Y, position.Z);
                VoxSoundSystemFramework.SetListenerOrientation(m_id, 
                    front.X, front.Y, front.Z,
                    up.X, up.Y, up.Z);

                // The velocity is averaged from the same position just sent.
                m_velocity.Update(position, World.DeltaTime);

                var velocity = m_velocity.Value;
                VoxSoundSystemFramework.SetListenerVelocity(m_id, velocity.X, velocity.Y, velocity.Z);
            }
        }
    }
}
