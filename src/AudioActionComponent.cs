/*
 * Starts the audio action in Action once, when the component starts. It targets the
 * AudioActorComponent on the same game object, or else the first AudioGlobalActorComponent among
 * the scene components.
 */
using System;
using System.Linq;

using Ixtarex.Engine;
using Ixtarex.Templates;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioAction")]
    [KeepInHeadlessMode(false)]
    class AudioActionComponent : Component
    {
        protected bool m_triggered = false;

        [AudioAction]
        public string Action
        {
            get;
            set;
        }

        public override void OnStart()
        {
            // m_triggered is set before the actor lookup, so a start that finds no actor still
            // uses up the single trigger. A null Action never triggers.
            if (!m_triggered && Action != null)
            {
                m_triggered = true;

                var l_actor = GameObject.GetComponent<AudioActorComponent>();
                if (l_actor != null)
                {
                    // Action goes to the framework as it is, with no label-to-GUID lookup, unlike
                    // the StartAction methods on the actor components.
                    VoxSoundSystemFramework.StartAction(Action, l_actor.Id);
                }
                else
                {
                    var l_sceneActor = GameObject.World.SceneComponents.AllComponents.OfType<AudioGlobalActorComponent>().FirstOrDefault();
                    if (l_sceneActor != null)
                    {
                        VoxSoundSystemFramework.StartAction(Action, l_sceneActor.Id);
                    }
                }
            }
        }
    }
}
