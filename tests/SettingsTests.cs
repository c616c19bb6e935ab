/*
 * Checks the settings component that holds the sound engine's start-up parameters. It covers the
 * property names, types and attributes the component reports, and how set values are parsed and
 * sent as SetUserParameter calls. It also covers which values are ignored, the performance option
 * hooks and the log level filter. Each test starts from a Host, whose constructor clears the
 * framework tables, so the labels found come from that Host's own start-up and setup bank.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Ixtarex.Engine;
using Ixtarex.Util;
using Xunit;

namespace Ixtarex.VSS.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void StartUpReadsTheParametersLoadsTheSetupInfoAndInitialises()
        {
            using (var l_host = new Host())
            {
                // The names are compared as an ordered sequence, so their order matters.
                Assert.Equal(new[] { "vss_setup_bank_path", "vss_platform_profile", "vss_speed_of_sound_m_s",
                    "vss_driver_output_buffer_duration_ms", "vss_update_thread_period_ms", "vss_mixing_sample_rate_hz",
                    "vss_enabled" }, l_host.Settings.GetPropertyNames());
                Assert.Equal("Audio/setup.vssbnk", l_host.Settings.GetPropertyValue("vss_setup_bank_path"));
                Assert.Contains("MasterVolume", VoxSoundSystemFramework.variableDefinitions.Keys);
                Assert.Contains("Desktop", VoxSoundSystemFramework.platformProfilesLabeltoGUID.Keys);
                Assert.Equal(new[] { "Sunny", "Rain" }, VoxSoundSystemFramework.stateSetDefinitions["Weather"].States);
                Assert.Contains("Vehicle", VoxSoundSystemFramework.actorTemplateLabeltoGUID.Keys);
                Assert.Contains("Play_Horn", VoxSoundSystemFramework.actionLabeltoGUID.Keys);
                // The performance option system accepts a known parameter name.
                Assert.True(l_host.Application.GetSystem<PerformanceOptionSystem>().ApplyOption("vss_update_thread_period_ms", 10f));
                // Start-up logs Initialize and a read of the setup bank, which fills the tables
                // checked above.
                Assert.Contains("[Debug] VSS: Initialize() -> 0", l_host.Log);
                Assert.Contains("LoadDataBank(Audio/setup.vssbnk) read", l_host.Log);
            }
        }

        [Fact]
        public void PropertiesDescribeTheParametersAndSetValuesReachTheEngine()
        {
            using (var l_host = new Host())
            {
                var l_settings = l_host.Settings;
                Assert.Equal(typeof(bool), l_settings.GetPropertyType("vss_enabled"));
                Assert.Equal(typeof(float), l_settings.GetPropertyType("vss_mixing_sample_rate_hz"));
                // Only the setup bank path carries a FileNameAttribute; the profile carries none.
                Assert.IsType<FileNameAttribute>(Assert.Single(l_settings.GetPropertyAttributes("vss_setup_bank_path")));
                Assert.Empty(l_settings.GetPropertyAttributes("vss_platform_profile"));

                // Setting the profile by label sends its GUID. The first number follows the
                // property's 1-based place in the name list: the profile is second, so 2. The type
                // number differs per parameter: 0 here, 1 for the speed, 2 for the rate and 3 for
                // the bool.
                l_settings.SetPropertyValue("vss_platform_profile", "Mobile");
                Assert.Equal("Mobile", l_settings.GetPropertyValue("vss_platform_profile"));
                Assert.Contains("SetUserParameter(2, type 0, a93e5b71-4c2d-4f08-8e6a-7b1d0c9f2e34)", l_host.Log);

                // Disabling logs both SetEnabled(0) and the bool user parameter; the switch is
                // turned back on before going on.
                l_settings.SetPropertyValue("vss_enabled", false);
                Assert.Contains("SetEnabled(0)", l_host.Log);
                Assert.Contains("SetUserParameter(7, type 3, False)", l_host.Log);
                l_settings.SetPropertyValue("vss_enabled", true);

                // Under fr-FR the decimal separator is a comma, yet "340.5" is still read as
                // 340.5, so strings are parsed independently of the current culture. The culture
                // is put back right after.
                CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
                l_settings.SetPropertyValue("vss_speed_of_sound_m_s", "340.5");
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                Assert.Contains("SetUserParameter(3, type 1, 340.5)", l_host.Log);
                l_settings.SetPropertyValue("vss_speed_of_sound_m_s", 0.343f);

                // Setting null removes the property altogether.
                l_settings.SetPropertyValue("vss_platform_profile", null);
                Assert.False(l_settings.HasProperty("vss_platform_profile"));
            }
        }

        [Fact]
        public void ParametersIgnoreEmptyUnparsableAndUnknownValues()
        {
            using (var l_host = new Host())
            {
                // The log is cleared so the last check sees only what the four sets below produce.
                // An empty profile or bank path, an unparsable rate and an unknown name each leave
                // the stored value (48000 for the rate) and send nothing.
                l_host.ClearLog();
                object l_profile = l_host.Settings.GetPropertyValue("vss_platform_profile");
                l_host.Settings.SetPropertyValue("vss_platform_profile", "");
                l_host.Settings.SetPropertyValue("vss_setup_bank_path", "");
                l_host.Settings.SetPropertyValue("vss_mixing_sample_rate_hz", "fast");
                l_host.Settings.SetPropertyValue("vss_unknown", 1f);

                Assert.Equal(l_profile, l_host.Settings.GetPropertyValue("vss_platform_profile"));
                Assert.Equal("Audio/setup.vssbnk", l_host.Settings.GetPropertyValue("vss_setup_bank_path"));
                Assert.Equal(48000f, l_host.Settings.GetPropertyValue("vss_mixing_sample_rate_hz"));
                Assert.DoesNotContain("SetUserParameter", l_host.Log);
            }
        }

        [Fact]
        public void PerformanceOptionsSetKnownParametersOnly()
        {
            using (var l_host = new Host())
            {
                var l_options = l_host.Application.GetSystem<PerformanceOptionSystem>();
                // An option goes the same way as a setting: 44100 reaches the engine as parameter
                // 6, and a new setup bank path loads that bank's labels at once.
                Assert.True(l_options.ApplyOption("vss_mixing_sample_rate_hz", 44100f));
                Assert.Contains("SetUserParameter(6, type 2, 44100)", l_host.Log);

                Assert.True(l_options.ApplyOption("vss_setup_bank_path", "Audio/level.vssbnk"));
                Assert.Contains("Open_Door", VoxSoundSystemFramework.actionLabeltoGUID.Keys);

                // An unknown name reports false; the rate is put back to 48000 before disposal.
                Assert.False(l_options.ApplyOption("vss_unknown", 1f));
                l_options.ApplyOption("vss_mixing_sample_rate_hz", 48000f);
            }
        }

        [Fact]
        public void LogLevelLetsThroughMessagesAtOrUnderItAndNoneSilences()
        {
            using (var l_host = new Host())
            {
                var l_bank = l_host.Audio.GetComponent<AudioBankComponent>();
                // At Error level the frame's Commit line is filtered out while the bank's error
                // line passes. At None, nothing about other.vssbnk is written.
                l_host.Settings.CurrentLogLevel = l_host.Settings.LogLevels["Error"];
                l_host.ClearLog();
                l_host.Frames(1);
                l_bank.BankPath = "Audio/missing.vssbnk";
                Assert.DoesNotContain("Commit()", l_host.Log);
                Assert.Contains("[Error] VSS: LoadDataBank(Audio/missing.vssbnk)", l_host.Log);

                l_host.Settings.CurrentLogLevel = l_host.Settings.LogLevels["None"];
                l_bank.BankPath = "Audio/other.vssbnk";
                Assert.DoesNotContain("other.vssbnk", l_host.Log);
            }
        }

        [Fact]
        public void AMissingSetupOrBankFileLeavesTheTables()
        {
            using (new Host())
            {
                int l_actions = VoxSoundSystemFramework.actionLabeltoGUID.Count;
                // Loading setup or bank info from a missing file leaves the action count unchanged
                // and the variable table at its 2 entries.
                VoxSoundSystemFramework.LoadEditorSetupInfo("Audio/missing.vssbnk");
                VoxSoundSystemFramework.LoadEditorBankInfo("Audio/missing.vssbnk");
                Assert.Equal(l_actions, VoxSoundSystemFramework.actionLabeltoGUID.Count);
                Assert.Equal(2, VoxSoundSystemFramework.variableDefinitions.Count);
            }
        }

        [Fact]
        public void EditorReloadsAChangedSetupBankOnTheMainLoop()
        {
            using (var l_host = new Host(editor: true))
            {
                string l_path = Path.Combine(l_host.DataPath, "Audio", "setup.vssbnk");
                // Renaming Play_Horn to Play_Bell in the watched setup bank does not reload it by
                // itself: after 2 s there is still one LoadDataBank line. The reload with the new
                // label runs only once a frame is stepped, so the change is handled on the main
                // loop.
                File.WriteAllText(l_path, File.ReadAllText(l_path).Replace("Play_Horn", "Play_Bell"));
                Thread.Sleep(2000);
                Assert.Single(Regex.Matches(l_host.Log, "LoadDataBank\\(Audio/setup.vssbnk\\)"));

                l_host.Frames(1);
                Assert.Equal(2, Regex.Matches(l_host.Log, "LoadDataBank\\(Audio/setup.vssbnk\\)").Count);
                Assert.Contains("Play_Bell", VoxSoundSystemFramework.actionLabeltoGUID.Keys);
            }
        }
    }
}
