using System;
using System.IO;
using System.Runtime.CompilerServices;
using Ixtarex.Engine;
using Ixtarex.Logs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ixtarex.VSS.Tests
{
    /// <summary>
    /// Does the engine's part as the example does: application with its settings component, a world holding the
    /// object "audio" (context, global actor, bank, game parameter, state), frames. Captures the console, where
    /// the engine log and so the sound engine's reports go.
    /// </summary>
    internal sealed class Host : IDisposable
    {
        /// <summary>
        /// Sample files are copied from here into each host's own folder, so tests that rewrite a
        /// file never touch the shared copy.
        /// </summary>
        private static readonly string s_sampleData = Path.Combine(AppContext.BaseDirectory, "data");
        private readonly TextWriter m_console = Console.Out;
        private readonly StringWriter m_log = new StringWriter();

        /// <summary>
        /// A fresh folder per host keeps tests from seeing each other's files. Dispose deletes it.
        /// </summary>
        public string DataPath { get; } = Path.Combine(Path.GetTempPath(), "vss-tests-" + Guid.NewGuid().ToString("N"));
        public GameApplication Application { get; }
        public AudioSettingsComponent Settings { get; }
        public World World { get; }
        public GameObject Audio { get; }

        static Host()
        {
            // The framework registers its callbacks once, when first touched outside headless mode.
            new GameApplication(s_sampleData, false);
            // Forces the framework's static constructor to run now, after a non-headless
            // application exists.
            RuntimeHelpers.RunClassConstructor(typeof(VoxSoundSystemFramework).TypeHandle);
        }

        public Host(bool headless = false, bool editor = false)
        {
            // Copies the whole tree, keeping its layout relative to the sample folder.
            foreach (var l_file in Directory.GetFiles(s_sampleData, "*", SearchOption.AllDirectories))
            {
                string l_copy = Path.Combine(DataPath, Path.GetRelativePath(s_sampleData, l_file));
                Directory.CreateDirectory(Path.GetDirectoryName(l_copy));
                File.Copy(l_file, l_copy);
            }
            // These tables are static and outlive a host. Clearing them means each test sees only
            // what its own start-up loads.
            VoxSoundSystemFramework.actionLabeltoGUID.Clear();
            VoxSoundSystemFramework.actorTemplateLabeltoGUID.Clear();
            VoxSoundSystemFramework.containerLabeltoGUID.Clear();
            VoxSoundSystemFramework.platformProfilesLabeltoGUID.Clear();
            VoxSoundSystemFramework.variableDefinitions.Clear();
            VoxSoundSystemFramework.stateSetDefinitions.Clear();

            // Redirected before the application is made, so start-up messages are captured too.
            // Synchronized because writes can come from more than one thread.
            Console.SetOut(TextWriter.Synchronized(m_log));
            // Set before the application is made, so start-up runs in the requested mode.
            MainLoop.IsEditor = editor;
            Application = new GameApplication(DataPath, headless);
            // Debug lets every message through, so tests can match any report.
            Settings = new AudioSettingsComponent { CurrentLogLevel = LogLevel.Debug };
            Application.Settings.AddComponent(Settings);

            World = new World(headless);
            Audio = new GameObject(World, "audio");
            Audio.AddComponent(new AudioContextComponent());
            Audio.AddComponent(new AudioGlobalActorComponent());
            Audio.AddComponent(new AudioBankComponent());
            Audio.AddComponent(new AudioGameParameterComponent());
            Audio.AddComponent(new AudioStateComponent());
            World.Add(Audio);
            World.Start();
        }

        public string Log
        {
            get { return m_log.ToString(); }
        }

        public void ClearLog()
        {
            // Empties the buffer in place, because the synchronized writer keeps writing into this
            // same StringWriter.
            m_log.GetStringBuilder().Clear();
        }

        public ulong GlobalActorId
        {
            get { return Audio.GetComponent<AudioGlobalActorComponent>().Id; }
        }

        /// <summary>
        /// Makes an object, lets the caller add and set its components, then adds it to the running world.
        /// </summary>
        public GameObject Spawn(string name, Action<GameObject> setUp)
        {
            var l_object = new GameObject(World, name);
            setUp(l_object);
            World.Add(l_object);
            return l_object;
        }

        public void Frames(int count)
        {
            for (int l_frame = 0; l_frame < count; ++l_frame)
            {
                Application.Update();
                // Each frame advances the world by a fixed 1/60 s.
                World.Update(1f / 60f);
            }
        }

        /// <summary>
        /// Runs frames until the log holds the text, for what the editor's file watcher posts after its debounce.
        /// </summary>
        public bool FramesUntil(Func<string, bool> seen)
        {
            // At most 100 tries of 50 ms plus one frame each, about five seconds, before giving
            // up.
            for (int l_try = 0; l_try < 100 && !seen(Log); ++l_try)
            {
                System.Threading.Thread.Sleep(50);
                Frames(1);
            }
            return seen(Log);
        }

        public void Dispose()
        {
            // These debug switches are static, so they are reset before the next host starts.
            VoxSoundSystemDebug.MuteAllSounds = false;
            VoxSoundSystemDebug.PauseMasterBus = false;
            World.Destroy();
            Application.Destroy();
            MainLoop.IsEditor = false;
            // The console is restored only after both destroys, so shutdown messages are still
            // captured.
            Console.SetOut(m_console);
            // Deleted last, once the application no longer uses the files.
            Directory.Delete(DataPath, true);
        }
    }
}
