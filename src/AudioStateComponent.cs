/*
 * Engine component that stores a chosen state set and state name and forwards the pair to an audio
 * actor. Assigning State sends the set's Label and the state to an AudioActorComponent on the same
 * game object. If there is none, it sends them to the first AudioGlobalActorComponent among the
 * world's scene components. StateSets and States supply the choice lists: StateSets is the
 * framework's shared definition table, and States holds the selected set's states. OnActivate
 * reassigns State so that the setter's forwarding runs again on activation.
 */
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Util;
using Ixtarex.Templates;
using Ixtarex.Engine;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioState", false)]
    [KeepInHeadlessMode(false)]
    internal class AudioStateComponent : Component
    {
        private AudioStateSetDefinition m_stateSet;
        private string m_state;

        [Choice("StateSets")]
        public AudioStateSetDefinition StateSet
        {
            get
            {
                return m_stateSet;
            }

            set
            {
                m_stateSet = value;
            }
        }

        [Choice("States")]
        public string State
        {
            get
            {
                return m_state;
            }
            set
            {
                m_state = value;
                // Nothing is forwarded before the component is created, for a null or empty state,
                // or when no state set is chosen. The value is still stored, so a later OnActivate
                // can send it.
                if (Created && !string.IsNullOrEmpty(m_state) && m_stateSet != null) {
                    var l_actor =
                        GameObject.GetComponent<AudioActorComponent> ();
                    if (l_actor != null)
                    {
                        l_actor.SetState(m_stateSet.Label, m_state);
                    } else
                    {
                        // The fallback uses only the first global actor found; if the scene has
                        // none, the state is not sent anywhere.
                        var l_sceneActor =
                            GameObject.World.SceneComponents.AllComponents.OfType<AudioGlobalActorComponent>().FirstOrDefault();
                        if (l_sceneActor != null)
                        {
                            l_sceneActor.SetState(m_stateSet.Label, m_state);
                        }
                    }
                }
            } 
        }

        [TemplateIgnore(true)]
        public Dictionary<string, AudioStateSetDefinition> StateSets
        {
            get
            {
                return VoxSoundSystemFramework.stateSetDefinitions;
            }
        }

        [TemplateIgnore(true)]
        public Dictionary<string, string> States
        {
            get
            {
                if (StateSet != null) 
                {
                    // Maps each state to itself, e.g. ["Low","High"] becomes {Low:Low, High:High};
                    // ToDictionary throws if a state name appears twice.
                    return StateSet.States.ToDictionary (c => c, c => c);
                } else 
                {
                    // When no set is selected, the choice list is empty.
                    return new Dictionary<string, string>();
                }
            }
        }

        #region Overridden methods
        public override void OnActivate()
        {
            base.OnActivate();
            // Assigns through the property rather than the field so the checks and forwarding
            // above execute.
            State = m_state;
        }
        #endregion
    }
}
