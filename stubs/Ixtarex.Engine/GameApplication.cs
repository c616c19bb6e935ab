// Stand-in of the Ixtarex engine: the application, its systems and the settings interfaces.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Ixtarex.Engine
{
    public class GameArgs
    {
        public bool Headless { get; set; }
    }

    public static class MainLoop
    {
        public static bool IsEditor { get; set; }
    }

    public static class PlatformInfo
    {
        public enum PlatformType
        {
            Linux,
            iOS
        }

        public static PlatformType CurrentPlatform
        {
            get { return PlatformType.Linux; }
        }
    }

    public class FileSystemManager
    {
        public string DataPath { get; set; }
    }

    public interface INativeReference
    {
        IntPtr Self { get; }
    }

    public interface IPerformanceOptionApplier
    {
        bool ApplyPerformanceOption(string setting, object value);
    }

    public class PerformanceOptionSystem
    {
        private readonly List<IPerformanceOptionApplier> m_appliers = new List<IPerformanceOptionApplier>();

        public void AddApplier(IPerformanceOptionApplier applier)
        {
            m_appliers.Add(applier);
        }

        public void RemoveApplier(IPerformanceOptionApplier applier)
        {
            m_appliers.Remove(applier);
        }

        /// <summary>
        /// Applies the option by name; true when an applier knew it.
        /// </summary>
        public bool ApplyOption(string name, object value)
        {
            bool l_applied = false;
            foreach (var l_applier in m_appliers)
            {
                l_applied |= l_applier.ApplyPerformanceOption(name, value);
            }
            return l_applied;
        }
    }

    /// <summary>
    /// What the settings grid and the settings file read and write.
    /// </summary>
    public interface IPropertyProvider
    {
        event EventHandler PropertyProviderChanged;
        IEnumerable<string> GetPropertyNames();
        bool ProvidesAllUnknownProperties();
        bool HasProperty(string name);
        Type GetPropertyType(string name);
        object GetPropertyValue(string name);
        IEnumerable<Attribute> GetPropertyAttributes(string name);
        void SetPropertyValue(string name, object value);
    }

    public abstract class AbstractSettingsComponent : Component
    {
    }

    public class GameApplication
    {
        private readonly World m_world;
        private readonly Dictionary<Type, object> m_systems = new Dictionary<Type, object>();

        public static GameApplication Instance { get; private set; }

        public GameArgs Args { get; }

        /// <summary>
        /// The game object that holds the settings components.
        /// </summary>
        public GameObject Settings { get; }

        public SynchronizationContext Context
        {
            get { return m_world.Context; }
        }

        public event Action AppFocusLost;

        public event Action AppFocusGained;

        public GameApplication(string dataPath, bool headless)
        {
            Instance = this;
            Args = new GameArgs { Headless = headless };
            m_systems[typeof(FileSystemManager)] = new FileSystemManager { DataPath = dataPath };
            m_systems[typeof(PerformanceOptionSystem)] = new PerformanceOptionSystem();
            m_world = new World(headless);
            Settings = new GameObject(m_world, "Settings");
            m_world.Add(Settings);
            m_world.Start();
        }

        public T GetSystem<T>() where T : class
        {
            object l_system;
            m_systems.TryGetValue(typeof(T), out l_system);
            return l_system as T;
        }

        /// <summary>
        /// The application's part of a frame: what was posted to its context.
        /// </summary>
        public void Update()
        {
            m_world.Context.RunPosts();
        }

        public void LoseFocus()
        {
            AppFocusLost?.Invoke();
        }

        public void GainFocus()
        {
            AppFocusGained?.Invoke();
        }

        /// <summary>
        /// Destroys the settings components.
        /// </summary>
        public void Destroy()
        {
            m_world.Destroy();
        }
    }
}
