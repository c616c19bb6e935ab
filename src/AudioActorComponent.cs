/*
 * Mirrors a game object into the sound framework as an actor. OnCreate resolves the template GUID
 * and creates the actor through the scene's first AudioContextComponent. OnPostUpdate pushes
 * position, direction and averaged velocity each frame, and OnDestroy destroys the actor. m_id
 * holds ulong.MaxValue whenever no actor exists, and CreateActor and DestroyActor use that value
 * to stay idempotent. OnCreate, OnActivate, OnDestroy and OnPostUpdate do nothing, not even the
 * base call, in headless worlds. Scripts reach the actor through StartAction, SetVariable and
 * SetState.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

using Ixtarex.Engine;
using Ixtarex.Logs;
using Ixtarex.Templates;
using Ixtarex.Sequences;
using Ixtarex.Util;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioActor")]
    [Scriptable]
    public class AudioActorComponent : Component
    {
        public bool CanMove { get; set; } = true;

        public bool HasVelocity { get; set; } = true;

        /// <summary>
        /// ulong.MaxValue means no actor. CreateActor only runs while m_id holds it, and
        /// DestroyActor puts it back.
        /// </summary>
        protected ulong m_id = ulong.MaxValue;

        public ulong Id
        {
            get { return m_id; }
        }

        /// <summary>
        /// Fed the current position each post update while HasVelocity is true. It is reset on
        /// create and when a started component is reactivated.
        /// </summary>
        protected VssVelocity m_velocity = new VssVelocity();

        [TemplateIgnore(true)]
        [Browsable(false)]
        [AudioActor]
        public string InitializationTemplate
        {
            get
            {
                return m_templateLabel;
            }

            // Only labels found in actorTemplateLabeltoGUID are kept, and the GUID is copied
            // alongside. Any other value, null included, clears both. In a headless world the set
            // is dropped and both fields keep their previous values.
            set
            {
                if (!World.Headless)
                {
                    if (value != null && VoxSoundSystemFramework.actorTemplateLabeltoGUID.ContainsKey(value))
                    {
                        m_templateLabel = value;
                        m_templateGUID = VoxSoundSystemFramework.actorTemplateLabeltoGUID[m_templateLabel];
                    }
                    else
                    {
                        m_templateLabel = null;
                        m_templateGUID = null;
                    }
                }
            }
        }

        public bool FollowGameObject { get; set; } = true;

        public bool CanRotate { get; set; }

        [Browsable(false)]
        public int VelocityFrameCount
        {
            get
            {
                return m_velocity.AverageFrameCount;
            }

            set
            {
                m_velocity.AverageFrameCount = value;
            }
        }

        protected Vector3 m_position = new Vector3();

        [TemplateIgnore(true)]
        [Browsable(false)]
        [Scriptable]
        public Vector3 Position
        {
            get
            {
                return m_position;
            }

            set
            {
                if (World.Headless) { }
                else
                {
                    // In follow mode OnPostUpdate overwrites m_position from the game object, so a
                    // stored value would not last anyway.
                    if (FollowGameObject)
                    {
                        // Ignore sets while we are in follow mode
                    }
                    else
                    {
                        m_position = value;
                    }
                }
            }
        }

        protected Vector3 m_direction = new Vector3();

        [TemplateIgnore(true)]
        [Browsable(false)]
        [Scriptable]
        public Vector3 Direction
        {
            get
            {
                return m_direction;
            }

            set
            {
                if (World.Headless) { }
                else
                {
                    // As with Position, direction is only settable by hand when FollowGameObject
                    // is false. Otherwise OnPostUpdate takes it from GameObject.Front while
                    // CanRotate is set.
                    if (FollowGameObject)
                    {
                        // Ignore sets while we are in follow mode
                    }
                    else
                    {
                        m_direction = value;
                    }
                }
            }
        }

        protected override void OnCreate()
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                // The label is rebuilt from the stored GUID through the reverse table. Assigning
                // it through the setter then re-derives the GUID, so label and GUID agree before
                // the actor is created. A GUID missing from the table leaves both fields
                // unchanged.
                if (m_templateGUID != null && VoxSoundSystemFramework.actorTemplateGUIDtoLabel.ContainsKey(m_templateGUID))
                {
                    InitializationTemplate = VoxSoundSystemFramework.actorTemplateGUIDtoLabel[m_templateGUID];
                }

                // Marks m_templateGUID as a template override on this instance.
                SetTemplateOverride(TName.PropertyName("m_templateGUID"), true);

                // The velocity is reset before CreateActor so averaging starts fresh with the new
                // actor.
                m_velocity.Reset();
                CreateActor();

                base.OnCreate();
            }
        }

        public override void OnActivate()
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                // The velocity history is only cleared when a component that has already started
                // comes back from being inactive. A first activation keeps the reset done in
                // OnCreate.
                if (Started && !Active)
                {
                    m_velocity.Reset();
                }

                base.OnActivate();
            }
        }

        protected override void OnDestroy()
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                DestroyActor();

                base.OnDestroy();
            }
        }

        protected void CreateActor()
        {
            // A second call while an actor exists does nothing, so it never creates a duplicate.
            if (m_id == ulong.MaxValue)
            {
                if (FollowGameObject)
                {
                    // In follow mode the initial pose comes from the game object. Otherwise
                    // whatever Position and Direction were set to before creation is sent.
                    m_position = GameObject.WorldPosition;
                    m_direction = GameObject.Front;
                }

                // Only the first AudioContextComponent among the scene components is used. Without
                // one, m_id stays ulong.MaxValue and OnPostUpdate returns early every frame.
                var context = GameObject.World.SceneComponents.AllComponents.OfType<AudioContextComponent>().FirstOrDefault();

                if (context != null)
                {
                    // CreateActor on the context returns ulong.MaxValue when the context itself
                    // has no id.
                    m_id = context.CreateActor(m_templateGUID);

                    VoxSoundSystemFramework.SetActorPosition(m_id, m_position.X, m_position.Y, m_position.Z);
                    VoxSoundSystemFramework.SetActorDirection(m_id, m_direction.X, m_direction.Y, m_direction.Z);
                }
                else { }
            }
            else { }
        }

        protected void DestroyActor()
        {
            if (m_id != ulong.MaxValue)
            {
                VoxSoundSystemFramework.DestroyActor(m_id);

                // Resetting the id makes repeated DestroyActor calls harmless and lets CreateActor
                // run again later.
                m_id = ulong.MaxValue;
            }
            else { }
        }

        public override void OnPostUpdate()
        {
            if (World.Headless)
            {
            }
            else
            {
                base.OnPostUpdate();

                if (m_id == ulong.MaxValue)
                {
                    return;
                }

                // CanMove, CanRotate and HasVelocity gate the three pushes independently. With
                // CanMove false, m_position is not refreshed, so the velocity below is computed
                // from the last stored position.
                if (CanMove)
                {
                    if (FollowGameObject)
                    {
                        m_position = GameObject.WorldPosition;
                    }

                    VoxSoundSystemFramework.SetActorPosition(m_id, m_position.X, m_position.Y, m_position.Z);
                }

                if (CanRotate)
                {
                    if (FollowGameObject)
                    {
                        m_direction = GameObject.Front;
                    }

                    VoxSoundSystemFramework.SetActorDirection(m_id, m_direction.X, m_direction.Y, m_direction.Z);
                }

                if (HasVelocity)
                {
                    // The velocity is computed from m_position and the frame's DeltaTime, then
                    // sent as the averaged value.
                    m_velocity.Update(m_position, World.DeltaTime);

                    var l_value = m_velocity.Value;
                    VoxSoundSystemFramework.SetActorVelocity(m_id, l_value.X, l_value.Y, l_value.Z);
                }
            }
        }

        protected string m_templateLabel;

        [Scriptable]
        public void StartAction(string actionLabel)
        {
            if (World.Headless)
            {
                // Dont do anything
            }
            else
            {
                // The label is mapped to a GUID through actionLabeltoGUID. Unknown labels are
                // ignored without error.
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
                // Unlike StartAction, the variable label is passed to the framework without a
                // lookup.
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
                // A state is set through the string-valued SetVariable overload on this actor.
                VoxSoundSystemFramework.SetVariable(variableLabel, value, m_id);
            }
        }

        /// <summary>
        /// Persisted template GUID, hidden from the property browser. OnCreate uses it to restore
        /// InitializationTemplate.
        /// </summary>
        [Browsable(false)]
        public string m_templateGUID { get; set; }
    }
}
