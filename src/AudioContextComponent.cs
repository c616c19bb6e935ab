/*
 * Owns the sound framework context for a scene. When audio settings exist, OnCreate creates a
 * context with its global actor, registers itself with the framework, and applies the debug mute
 * and pause switches. Other components create their actors through CreateActor, and OnActivate
 * hands the global actor id to an AudioGlobalActorComponent on the same object. Framework changes
 * are committed every post update, in editor updates outside stopped play mode, on deactivation
 * and on focus loss. Pausing the master bus is counted in m_pauseCount, so each resume only undoes
 * one earlier pause.
 */
using Ixtarex.Engine;
using Ixtarex.Logs;

using System.ComponentModel;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioContext")]
    [KeepInHeadlessMode(false)]
    public class AudioContextComponent : Component
    {
        /// <summary>
        /// Stays ulong.MaxValue until CreateContext succeeds.
        /// </summary>
        public ulong Id { get; private set; } = ulong.MaxValue;

        int m_pauseCount = 0;
        /// <summary>
        /// Id of the global actor created together with the context. Master bus pause and resume,
        /// SetVariable and StopAllContainers all target it.
        /// </summary>
        ulong m_globalActorId;

        public ulong CreateActor(string templateGUID)
        {
            // Returns ulong.MaxValue when no context exists, and callers keep that as their
            // no-actor value.
            if (Id != ulong.MaxValue)
            {
                return VoxSoundSystemFramework.CreateActor(templateGUID, Id);
            }
            return ulong.MaxValue;
        }
        private void Instance_AppFocusLost()
        {
            // Focus loss suspends the engine and commits at once. Regaining focus only resumes the
            // engine.
            VoxSoundSystemFramework.SuspendEngine();
            Commit();
        }

        private void Instance_AppFocusGained()
        {
            VoxSoundSystemFramework.ResumeEngine();
        }

        protected override void OnCreate()
        {
            // Without audio settings no context is created and Id stays ulong.MaxValue. The play
            // mode and focus handlers below are still subscribed.
            var settings = GameApplication.Instance?.Settings?.GetComponents<AudioSettingsComponent>();
            if (settings != null)
            {
                UpdateOnLoad = true;

                ulong l_contextId, l_globalActorId;
                // A return of zero means the context and global actor were created.
                if (VoxSoundSystemFramework.CreateContext(out l_contextId, out l_globalActorId) == 0)
                {
                    this.Id = l_contextId;
                    m_globalActorId = l_globalActorId;

                    VoxSoundSystemFramework.AddContext(this);

                    if (VoxSoundSystemDebug.MuteAllSounds)
                    {
                        // The debug mute drives the master volume variable to zero through the
                        // global actor.
                        SetVariable(VoxSoundSystemDebug.MasterVolumeLabel, 0.0f);
                    }

                    if (VoxSoundSystemDebug.PauseMasterBus)
                    {
                        // This debug pause raises m_pauseCount to 1, and OnActivate leaves it in
                        // place while the switch stays on.
                        PauseAudioRendering();
                    }
                }
            }

            World.PlayModeChanged += OnPlayModeChanged;

            GameApplication.Instance.AppFocusLost += Instance_AppFocusLost;
            GameApplication.Instance.AppFocusGained += Instance_AppFocusGained;

            base.OnCreate();
        }

        protected override void OnDestroy()
        {
            GameApplication.Instance.AppFocusLost -= Instance_AppFocusLost;
            GameApplication.Instance.AppFocusGained -= Instance_AppFocusGained;

            World.PlayModeChanged -= OnPlayModeChanged;

            VoxSoundSystemFramework.DestroyContext(Id);
            VoxSoundSystemFramework.RemoveContext(Id);
            base.OnDestroy();
        }

        private void OnPlayModeChanged(object sender, PlayModeChangedEventArgs e)
        {
            ProcessPlayMode(e.PlayMode);
        }

        private void ProcessPlayMode(PlayMode playMode)
        {
            switch (playMode)
            {
                // Stopping play resumes rendering and entering play pauses it. Other play modes
                // change nothing.
                case PlayMode.Stopped:
                    ResumeAudioRendering();
                    break;
                case PlayMode.Playing:
                    PauseAudioRendering();
                    break;
            }
        }

        public override void OnActivate()
        {
            AudioGlobalActorComponent l_globalActor = GameObject.GetComponent<AudioGlobalActorComponent>();
            if (l_globalActor != null)
            {
                // The global actor component only gets a usable id here, on activation, not at
                // creation.
                l_globalActor.Id = m_globalActorId;
            }

            // A debug pause asked for at creation stays until the switch is turned off
            if (m_pauseCount > (VoxSoundSystemDebug.PauseMasterBus ? 1 : 0))
            {
                // With PauseMasterBus on and a count of 2, from the debug pause plus one
                // deactivation, this resumes once to 1. With the switch off, any count above zero
                // resumes once.
                ResumeAudioRendering();
            }

            base.OnActivate();
        }

        public override void OnDeactivate()
        {
            // Each deactivation adds one pause and flushes pending framework changes.
            PauseAudioRendering();
            Commit();

            base.OnDeactivate();
        }

        public override void OnEditorUpdate()
        {
            base.OnEditorUpdate();

            // In the editor, commits run only while play mode is not stopped.
            if (World.PlayMode != PlayMode.Stopped)
            {
                OnPostUpdate();
            }
        }

        public override void OnPostUpdate()
        {
            Commit();
        }

        public void Commit()
        {
            VoxSoundSystemFramework.Commit();
        }

        public void PauseAudioRendering()
        {
            // Every call increments the count and pauses the bus. For example, two pauses followed
            // by three resumes leave the count at 0 and call ResumeMasterBus twice.
            m_pauseCount++;
            VoxSoundSystemFramework.PauseMasterBus(m_globalActorId);
        }

        public void ResumeAudioRendering()
        {
            // Resumes beyond the pause count are ignored, so the count never goes negative.
            if (m_pauseCount > 0)
            {
                m_pauseCount--;
                VoxSoundSystemFramework.ResumeMasterBus(m_globalActorId);
            }
        }

        public void SetVariable(string variableLabel, float value)
        {
            VoxSoundSystemFramework.SetVariable(variableLabel, value, m_globalActorId);
        }

        /// <summary>
        /// Stops every container on the global actor.
        /// </summary>
        void StopAllContainers()
        {
            VoxSoundSystemFramework.StopAllContainers(m_globalActorId);
        }
    }
}
