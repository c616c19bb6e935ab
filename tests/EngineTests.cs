/*
 * Checks bank loading, file watching, the live link, shutdown and headless mode through the sound
 * engine's log and a few framework calls. Banks are identified by the number LoadDataBank logs
 * after its arrow, so LoadedBank pulls that number from Host.Log to match later UnloadDataBank
 * lines. The live-link tests connect to the port named by VSS_STUB_LIVE_PORT. The debounce test
 * builds its own listener over a temporary folder and needs no Host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Ixtarex.VSS.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// Read once per run; without the variable the port falls back to 0.
        /// </summary>
        private static readonly int s_livePort = int.Parse(Environment.GetEnvironmentVariable("VSS_STUB_LIVE_PORT") ?? "0");

        private static string LoadedBank(Host host, string path, int index = 0)
        {
            // Group 1 is the bank id after the arrow; index picks the n-th load of that path in
            // log order, so 1 means the second load.
            return Regex.Matches(host.Log, "LoadDataBank\\(" + path + "\\) read \\d+ bytes -> (\\d+)")[index].Groups[1].Value;
        }

        private static TcpClient Connect()
        {
            // The 5 s receive timeout keeps a read with no answer from blocking the test
            // indefinitely.
            return new TcpClient("localhost", s_livePort) { ReceiveTimeout = 5000 };
        }

        /// <summary>
        /// Only change events are kept, which is all the debounce test counts; rename and error
        /// events are ignored.
        /// </summary>
        private class ChangeHandler : IVssFileSystemChangeHandler
        {
            public readonly List<FileSystemEventArgs> Changes = new List<FileSystemEventArgs>();

            public void OnChanged(FileSystemEventArgs e)
            {
                lock (Changes)
                {
                    Changes.Add(e);
                }
            }

            public void OnRenamed(RenamedEventArgs e)
            {
            }

            public void OnError(ErrorEventArgs e)
            {
            }
        }

        [Fact]
        public void BankLoadsWithItsInfoAndIsUnloaded()
        {
            using (var l_host = new Host())
            {
                var l_bank = l_host.Audio.GetComponent<AudioBankComponent>();
                // Setting BankPath loads the bank at once and adds its container, action and
                // template labels to the framework tables.
                l_bank.BankPath = "Audio/level.vssbnk";
                string l_id = LoadedBank(l_host, "Audio/level.vssbnk");
                Assert.Contains("Door_Creak", VoxSoundSystemFramework.containerLabeltoGUID.Keys);
                Assert.Contains("Open_Door", VoxSoundSystemFramework.actionLabeltoGUID.Keys);
                Assert.Contains("Door", VoxSoundSystemFramework.actorTemplateLabeltoGUID.Keys);

                // Pointing at a missing file unloads the bank held so far and logs an error for
                // the new path.
                l_bank.BankPath = "Audio/missing.vssbnk";
                Assert.Contains($"UnloadDataBank({l_id})", l_host.Log);
                Assert.Contains("[Error] VSS: LoadDataBank(Audio/missing.vssbnk): can't open the file", l_host.Log);

                // The bank is loaded a second time, and destroying the audio object must unload
                // that second id.
                l_bank.BankPath = "Audio/level.vssbnk";
                l_host.World.Destroy(l_host.Audio);
                Assert.Contains($"UnloadDataBank({LoadedBank(l_host, "Audio/level.vssbnk", 1)})", l_host.Log);
            }
        }

        [Fact]
        public void EditorReloadsAChangedBankAndUnloadsADeletedOne()
        {
            using (var l_host = new Host(editor: true))
            {
                string l_path = Path.Combine(l_host.DataPath, "Audio", "level.vssbnk");
                l_host.Audio.GetComponent<AudioBankComponent>().BankPath = "Audio/level.vssbnk";
                string l_first = LoadedBank(l_host, "Audio/level.vssbnk");

                // In editor mode, appending to the bank file makes the watcher reload it. A second
                // LoadDataBank must show up within FramesUntil's 100 tries of 50 ms, reuse the
                // first id and come with no UnloadDataBank.
                File.AppendAllText(l_path, " ");
                Assert.True(l_host.FramesUntil(l => Regex.Matches(l, "LoadDataBank\\(Audio/level.vssbnk\\)").Count == 2));
                Assert.Equal(l_first, LoadedBank(l_host, "Audio/level.vssbnk", 1));
                Assert.DoesNotContain("UnloadDataBank", l_host.Log);

                // Deleting the file unloads the bank instead.
                File.Delete(l_path);
                Assert.True(l_host.FramesUntil(l => l.Contains($"UnloadDataBank({l_first})")));
            }
        }

        [Fact]
        public void EngineReadsWholeFilesFromTheDataPath()
        {
            using (var l_host = new Host())
            {
                Directory.CreateDirectory(Path.Combine(l_host.DataPath, "Audio", "Streams"));
                // The whole 70000-byte file under a subfolder is read, as the byte count in the
                // log shows; the path given is relative to the data path.
                File.WriteAllBytes(Path.Combine(l_host.DataPath, "Audio", "Streams", "music.bin"), new byte[70000]);
                uint l_bank = VoxSoundSystemFramework.LoadDataBank("Audio/Streams/music.bin");

                Assert.Contains($"LoadDataBank(Audio/Streams/music.bin) read 70000 bytes -> {l_bank}", l_host.Log);
                VoxSoundSystemFramework.UnloadDataBank(l_bank);
            }
        }

        [Fact]
        public void LiveLinkAnswersALocalClient()
        {
            using (var l_host = new Host())
            using (var l_client = Connect())
            {
                var l_stream = l_client.GetStream();
                // The live link sends back the three bytes as written, and its listening line
                // names the configured port.
                l_stream.Write(new byte[] { 1, 2, 3 });
                var l_answer = new byte[3];
                l_stream.ReadExactly(l_answer);

                Assert.Equal(new byte[] { 1, 2, 3 }, l_answer);
                Assert.Contains($"Live link: listening on localhost:{s_livePort}", l_host.Log);
            }
        }

        [Fact]
        public void ShutdownStopsTheEngineAndClosesTheLiveLink()
        {
            // The Host is disposed inside the block rather than by using, so the still-open client
            // can see the link close.
            var l_host = new Host();
            using (var l_client = Connect())
            {
                // A one-byte round trip shows the connection is being served before shutdown.
                l_client.GetStream().Write(new byte[] { 7 });
                l_client.GetStream().ReadExactly(new byte[1]);
                l_host.Dispose();

                Assert.Contains("[Debug] VSS: Shutdown()", l_host.Log);
                // After Dispose the far end closes the stream, so Read returns 0 bytes, and a new
                // connection attempt throws.
                Assert.Equal(0, l_client.GetStream().Read(new byte[1]));
                Assert.Throws<SocketException>(() => Connect());
            }
        }

        [Fact]
        public void HeadlessRunLeavesTheEngineAlone()
        {
            // In headless mode the actor, action and variable calls must run without failing. No
            // context component is present, adding a state component returns null and the action
            // table stays empty. vss_enabled is not registered, and setting MuteAllSounds leaves
            // it false.
            var l_host = new Host(headless: true);
            AudioActorComponent l_actor = null;
            l_host.Spawn("car", o =>
            {
                l_actor = o.AddComponent(new AudioActorComponent());
                l_actor.InitializationTemplate = "Vehicle";
                Assert.Null(o.AddComponent(new AudioStateComponent()));
            });
            l_host.Frames(1);
            l_actor.StartAction("Play_Horn");
            l_host.Audio.GetComponent<AudioGlobalActorComponent>().SetVariable("EngineRpm", 1);
            VoxSoundSystemDebug.MuteAllSounds = true;

            Assert.Null(l_host.Audio.GetComponent<AudioContextComponent>());
            Assert.Empty(VoxSoundSystemFramework.actionLabeltoGUID);
            Assert.False(l_host.Settings.HasProperty("vss_enabled"));
            Assert.False(VoxSoundSystemDebug.MuteAllSounds);
            l_host.Dispose();
        }

        [Fact]
        public void FileNameIsTheLastPartOfThePath()
        {
            using (new Host())
            {
                // Both / and \ count as separators, so the part after the last of either is
                // returned; null gives null.
                Assert.Equal("setup.vssbnk", VoxSoundSystemFramework.ExtractFileNameFromPath("Audio/Sub\\setup.vssbnk"));
                Assert.Null(VoxSoundSystemFramework.ExtractFileNameFromPath(null));
            }
        }

        [Fact]
        public void SeveralChangesOfAFileGiveOneNotificationAfterTheDebounce()
        {
            string l_folder = Path.Combine(Path.GetTempPath(), "vss-watch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(l_folder);
            string l_path = Path.Combine(l_folder, "a.vssbnk");
            File.WriteAllText(l_path, "");
            var l_listener = new VssFileSystemListener(l_folder, "*.vssbnk");
            var l_handler = new ChangeHandler();
            l_listener.RegisterFileSystemChangeHandler(l_handler);

            // Three appends 50 ms apart give no notification yet. After a further 1.5 s exactly
            // one Changed event has arrived, so changes inside the debounce window collapse into
            // one.
            for (int l_write = 0; l_write < 3; ++l_write)
            {
                File.AppendAllText(l_path, "x");
                Thread.Sleep(50);
            }
            Assert.Empty(l_handler.Changes);
            Thread.Sleep(1500);

            Assert.Equal(WatcherChangeTypes.Changed, Assert.Single(l_handler.Changes).ChangeType);
            l_listener.UnregisterFileSystemChangeHandler(l_handler);
            Directory.Delete(l_folder, true);
        }
    }
}
