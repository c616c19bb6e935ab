// Stand-in of the Ixtarex engine: the base of every component. Its world drives the hooks; each flag is set
// after its hook returns.
using System.Collections.Generic;
using Ixtarex.Engine;
using Ixtarex.Templates;

namespace Ixtarex
{
    public abstract class Component
    {
        private readonly HashSet<string> m_templateOverrides = new HashSet<string>();

        public GameObject GameObject { get; internal set; }

        public World World
        {
            get { return GameObject?.World; }
        }

        public bool Created { get; private set; }

        public bool Started { get; private set; }

        public bool Active { get; private set; }

        public bool UpdateOnLoad { get; set; }

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnActivate()
        {
        }

        public virtual void OnDeactivate()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual void OnStop()
        {
        }

        public virtual void OnPostUpdate()
        {
        }

        public virtual void OnEditorUpdate()
        {
        }

        /// <summary>
        /// Marks a template member as overridden by this instance, or not.
        /// </summary>
        public void SetTemplateOverride(TName name, bool overridden)
        {
            if (overridden)
            {
                m_templateOverrides.Add(name.Name);
            }
            else
            {
                m_templateOverrides.Remove(name.Name);
            }
        }

        internal void Create()
        {
            OnCreate();
            Created = true;
        }

        internal void Activate()
        {
            OnActivate();
            Active = true;
        }

        internal void Start()
        {
            OnStart();
            Started = true;
        }

        internal void Stop()
        {
            if (Active)
            {
                OnDeactivate();
                Active = false;
            }

            if (Started)
            {
                OnStop();
                Started = false;
            }
        }

        internal void Destroy()
        {
            if (!Created)
            {
                return;
            }

            Stop();
            OnDestroy();
            Created = false;
        }
    }
}
