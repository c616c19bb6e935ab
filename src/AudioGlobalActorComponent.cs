/*
 * Script-facing handle on the scene's global actor. Its Id stays ulong.MaxValue until
 * AudioContextComponent on the same game object assigns it during activation. StartAction,
 * SetVariable and SetState forward to the framework with that id, and all three do nothing in
 * headless worlds. AudioActionComponent and AudioGameParameterComponent use the first of these in
 * the scene when their own object has no actor.
 */
using Ixtarex.Engine;
using Ixtarex.Sequences;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioGlobalActor")]
    [Scriptable]
    public class AudioGlobalActorComponent : Component
    {
        protected ulong m_id = ulong.MaxValue;

        public ulong Id
        {
            get { return m_id; }
            // Only assembly code, AudioContextComponent's activation among it, can assign the id.
            internal set { m_id = value; }
        }
        
        protected override void OnCreate()
        {
            // In a headless world the base OnCreate is skipped as well.
            if (World.Headless)
            {
            }
            else
            {
                base.OnCreate();
            }
        }

        [Scriptable]
        public void StartAction(string actionLabel)
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                // Labels missing from actionLabeltoGUID are ignored.
                if (VoxSoundSystemFramework.actionLabeltoGUID.ContainsKey(actionLabel))
                    VoxSoundSystemFramework.StartAction(VoxSoundSystemFramework.actionLabeltoGUID[actionLabel], m_id);
            }
        }

        [Scriptable]
        public void SetVariable(string variableLabel, float value)
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                VoxSoundSystemFramework.SetVariable(variableLabel, value, m_id);
            }
        }
        
        [Scriptable]
        public void SetState(string variableLabel, string value)
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                // A state goes through the string-valued SetVariable overload on the global actor.
                VoxSoundSystemFramework.SetVariable(variableLabel, value, m_id);
            }
        }

    }
}
