/*
 * Drives one framework variable from a component property. Parameter picks a definition from the
 * framework's variableDefinitions, and MinValue and MaxValue from that definition are named as
 * CurrentValue's range. After creation, each set of CurrentValue is sent to the
 * AudioActorComponent on the same object, or else to the first AudioGlobalActorComponent in the
 * scene. OnActivate sends the stored value again, so a value set before creation reaches the
 * framework once the component is active.
 */
using System.Collections.Generic;
using System.Linq;

using Ixtarex.Engine;
using Ixtarex.Templates;
using Ixtarex.Util;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioGameParameter")]
    [KeepInHeadlessMode(false)]
    class AudioGameParameterComponent : Component
    {
        protected float m_value;
        protected AudioVariableDefinition m_parameter;

        /// <summary>
        /// Exposes the framework's shared dictionary itself as the source of choices for Parameter.
        /// </summary>
        [TemplateIgnore(true)]
        public Dictionary<string, AudioVariableDefinition> GameParameters
        {
            get
            {
                return VoxSoundSystemFramework.variableDefinitions;
            }
        }

        [Range("MinValue", "MaxValue")]
        public float CurrentValue
        {
            get
            {
                return m_value;
            }

            set
            {
                m_value = value;


                // Before creation, or with no parameter chosen, the value is only stored.
                if (Created && m_parameter != null)
                {
                    // While the debug mute is on, the master volume variable is never sent, so the
                    // zero set by AudioContextComponent stays in force.
                    if (VoxSoundSystemDebug.MuteAllSounds && m_parameter.Label == VoxSoundSystemDebug.MasterVolumeLabel)
                    {
                        // we shouldnt update values because they want to remain muted
                    }
                    else
                    {
                        var l_actor = GameObject.GetComponent<AudioActorComponent>();
                        if (l_actor != null)
                        {
                            l_actor.SetVariable(m_parameter.Label, m_value);
                        }
                        else
                        {
                            var l_sceneActor = GameObject.World.SceneComponents.AllComponents.OfType<AudioGlobalActorComponent>().FirstOrDefault();
                            if (l_sceneActor != null)
                            {
                                l_sceneActor.SetVariable(m_parameter.Label, m_value);
                            }
                        }
                    }

                }
            }
        }

        [TemplateIgnore(true)]
        public float MinValue
        {
            get
            {
                // Without a chosen parameter both bounds are 0.
                if (Parameter != null)
                {
                    return Parameter.Minimum;
                }
                else
                {
                    return 0.0f;
                }
            }
        }

        [TemplateIgnore(true)]
        public float MaxValue
        {
            get
            {
                if (Parameter != null)
                {
                    return Parameter.Maximum;
                }
                else
                {
                    return 0.0f;
                }
            }
        }

        [Choice("GameParameters")]
        public AudioVariableDefinition Parameter
        {
            get
            {
                return m_parameter;
            }

            set
            {
                // Choosing an equal definition does nothing. Choosing a new one after creation
                // resets CurrentValue to its Default, sends it, and marks CurrentValue as a
                // template override.
                if (m_parameter == null || !m_parameter.Equals(value))
                {
                    m_parameter = value;

                    if (Created && m_parameter != null)
                    {
                        CurrentValue = m_parameter.Default;
                        SetTemplateOverride(TName.PropertyName("CurrentValue"),true);
                    }
                }
            }
        }

        public override void OnActivate()
        {
            base.OnActivate();
            // Reactivate the value
            CurrentValue = m_value;
        }

    }
}
