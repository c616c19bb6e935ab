/*
 * Debug toggles in the "VSS" group that act on every context returned by the framework.
 * MuteAllSounds sets each context's master volume variable to 0 and, when unmuted, sets it to a
 * fixed 80. PauseMasterBus pauses or resumes audio rendering on each context. In headless mode
 * both setters do nothing, so the getters keep their initial false.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.UI.Diagnostics;

namespace Ixtarex.VSS 
{
    public class VoxSoundSystemDebug 
    {
        public static string MasterVolumeLabel { get; } = "MasterVolume";

        private static bool _cheatMasterVolumeMuted = false;

        [Debug("VSS")]
        public static bool MuteAllSounds
        {
            get
            {
                return _cheatMasterVolumeMuted;
            }
            set
            {
                if (!GameApplication.Instance.Args.Headless) 
                {
                    // Muting writes 0 every time it is set. Unmuting writes 80 only when the flag
                    // shows a mute is in effect, so unmuting while already unmuted leaves the
                    // volume untouched.
                    if (value) 
                    {
                        foreach (var context in VoxSoundSystemFramework.GetContexts ()) 
                        {
                            context.Value.SetVariable (MasterVolumeLabel, 0);
                        }
                    } 
                    else if (!value && _cheatMasterVolumeMuted) 
                    {
                        foreach (var context in VoxSoundSystemFramework.GetContexts ()) 
                        {
                            context.Value.SetVariable (MasterVolumeLabel, 80);
                        }
                    }
                    // The flag is recorded only outside headless mode.
                    _cheatMasterVolumeMuted = value;
                }
            }
        }

        private static bool _cheatPauseMasterBus = false;

        [Debug("VSS")]
        public static bool PauseMasterBus
        {
            get
            {
                return _cheatPauseMasterBus;
            }
            set
            {
                if (!GameApplication.Instance.Args.Headless) 
                {
                    // Pause and resume are called only on a real transition, so setting the same
                    // value twice makes no calls.
                    if (value && !_cheatPauseMasterBus) 
                    {
                        foreach (var context in VoxSoundSystemFramework.GetContexts ()) 
                        {
                            context.Value.PauseAudioRendering();
                        }
                    } 
                    else if (!value && _cheatPauseMasterBus)
                    {
                        foreach (var context in VoxSoundSystemFramework.GetContexts ()) 
                        {
                            context.Value.ResumeAudioRendering();
                        }
                    }
                    _cheatPauseMasterBus = value; 
                }
            }
        }
    }	
}
