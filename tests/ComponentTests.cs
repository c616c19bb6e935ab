/*
 * Checks the audio components against the text the sound engine writes to the captured console.
 * Each test builds a Host, whose "audio" object already carries a context, global actor, bank,
 * game parameter and state component. It then spawns further objects, steps frames and searches
 * Host.Log for the expected calls and object ids. The GUID constants are the identifiers the
 * engine reports for the vehicle template, the horn action and the pause and resume actions, so an
 * assertion pairs a label used in code with the identifier seen in the log. Because the log only
 * grows within a Host, most checks use Contains or Single to show that a call happened, or
 * happened once.
 */
using System.Text.RegularExpressions;
using System.Threading;
using Ixtarex.Engine;
using Xunit;

namespace Ixtarex.VSS.Tests
{
    public class ComponentTests
    {
        /// <summary>
        /// Identifier the engine logs for the "Vehicle" template label; tests compare it with the
        /// CreateActor0 line and with m_templateGUID.
        /// </summary>
        private const string k_vehicle = "3d7a9c15-8b2e-4f61-a0c4-5e9b2d7f1a86";
        private const string k_horn = "c1b2e3f4-5a6b-4c7d-8e9f-0a1b2c3d4e5f";
        /// <summary>
        /// Pause and resume actions are started on the global actor when play mode changes or
        /// PauseMasterBus is toggled.
        /// </summary>
        private const string k_pause = "e0f1a2b3-c4d5-4e6f-8a7b-9c0d1e2f3a4b";
        private const string k_resume = "f5e4d3c2-b1a0-4f9e-8d7c-6b5a4f3e2d1c";

        /// <summary>
        /// Sets the template label inside the set-up callback, so before Spawn adds the object to
        /// the world. The actor comes back through the captured local because Spawn returns the
        /// object, not the component.
        /// </summary>
        private static AudioActorComponent SpawnActor(Host host, string name, string template = "Vehicle")
        {
            AudioActorComponent l_actor = null;
            host.Spawn(name, o =>
            {
                l_actor = o.AddComponent(new AudioActorComponent());
                l_actor.InitializationTemplate = template;
            });
            return l_actor;
        }

        [Fact]
        public void ContextIsCreatedCommittedPausedSuspendedAndDestroyed()
        {
            using (var l_host = new Host())
            {
                var l_context = l_host.Audio.GetComponent<AudioContextComponent>();
                // The framework's context table is keyed by the component's Id and must hold this
                // same instance.
                Assert.Same(l_context, VoxSoundSystemFramework.GetContexts()[l_context.Id]);
                // The creation line reports the global actor's id next to the context's, so both
                // exist as soon as the Host is built.
                Assert.Contains($"CreateContext() -> 0 (context {l_context.Id}, global actor {l_host.GlobalActorId})", l_host.Log);

                // One frame is enough for a commit to be logged.
                l_host.Frames(1);
                Assert.Contains("Commit() frame", l_host.Log);
                // Switching to Playing starts the pause action on the global actor and switching
                // back to Stopped starts resume; losing and gaining focus suspend and resume the
                // engine.
                l_host.World.PlayMode = PlayMode.Playing;
                Assert.Contains($"StartAction({k_pause}, object {l_host.GlobalActorId}", l_host.Log);
                l_host.World.PlayMode = PlayMode.Stopped;
                Assert.Contains($"StartAction({k_resume}, object {l_host.GlobalActorId}", l_host.Log);
                l_host.Application.LoseFocus();
                Assert.Contains("SuspendEngine() -> 0", l_host.Log);
                l_host.Application.GainFocus();
                Assert.Contains("ResumeEngine() -> 0", l_host.Log);

                // Destroying the audio object must both log DestroyContext and drop the entry, so
                // a lookup by this Id finds nothing afterwards.
                l_host.World.Destroy(l_host.Audio);
                Assert.Contains($"DestroyContext({l_context.Id})", l_host.Log);
                Assert.False(VoxSoundSystemFramework.GetContexts().ContainsKey(l_context.Id));
            }
        }

        [Fact]
        public void ActorFollowsItsObjectAndRunsScriptedCalls()
        {
            using (var l_host = new Host())
            {
                var l_actor = SpawnActor(l_host, "car");
                ulong l_id = l_actor.Id;
                // The actor is created as soon as the spawned object joins the world, without a
                // frame, using the template GUID for "Vehicle".
                Assert.Contains($"CreateActor0(template {k_vehicle}, context {l_host.Audio.GetComponent<AudioContextComponent>().Id}) -> {l_id}", l_host.Log);

                l_host.Frames(1);
                // The first frame gives the actor its starting position. A one-unit move along x
                // over one 1/60 s frame then yields velocity 1 / (1/60) = 60.
                l_actor.GameObject.WorldPosition = new Vector3(1, 0, 0);
                l_host.Frames(1);
                Assert.Contains($"SetActorPosition({l_id}, 1, 0, 0)", l_host.Log);
                Assert.Contains($"SetActorVelocity({l_id}, 60, 0, 0)", l_host.Log);

                l_actor.StartAction("Play_Horn");
                l_actor.StartAction("Unknown");
                // The unknown label must not reach the engine, so exactly one StartAction( call is
                // logged, the horn's. The pattern needs the parenthesis right after the name, so
                // StartAction0 lines are not counted.
                Assert.Single(Regex.Matches(l_host.Log, "StartAction\\("));
                Assert.Contains($"StartAction({k_horn}, object {l_id}", l_host.Log);
                l_actor.SetVariable("EngineRpm", 2000);
                // Numeric variables go out as SetVariable3 and named states as SetVariable4, both
                // addressed to the actor's Id.
                Assert.Contains($"SetVariable3(EngineRpm = 2000, object {l_id})", l_host.Log);
                l_actor.SetState("Weather", "Rain");
                Assert.Contains($"SetVariable4(Weather = Rain, object {l_id})", l_host.Log);

                l_host.World.Destroy(l_actor.GameObject);
                Assert.Contains($"DestroyActor({l_id})", l_host.Log);
            }
        }

        [Fact]
        public void ActorTemplateComesFromTheSavedGuidOrIsNone()
        {
            using (var l_host = new Host())
            {
                AudioActorComponent l_saved = null;
                // Setting only the saved GUID must be enough for InitializationTemplate to resolve
                // back to the "Vehicle" label.
                l_host.Spawn("saved", o => l_saved = o.AddComponent(new AudioActorComponent { m_templateGUID = k_vehicle }));
                Assert.Equal("Vehicle", l_saved.InitializationTemplate);

                // A label with no known template leaves m_templateGUID null. The actor is still
                // created, with its template logged as (null).
                var l_unknown = SpawnActor(l_host, "unknown", "Submarine");
                Assert.Null(l_unknown.m_templateGUID);
                Assert.Contains($"CreateActor0(template (null), context", l_host.Log);
            }
        }

        [Fact]
        public void GlobalActorTakesTheContextsIdAndRunsScriptedCalls()
        {
            using (var l_host = new Host())
            {
                var l_global = l_host.Audio.GetComponent<AudioGlobalActorComponent>();
                // The closing parenthesis anchors the match to the end of the CreateContext line,
                // where the global actor's id is reported.
                Assert.Contains($"global actor {l_global.Id})", l_host.Log);

                // The global actor accepts the same scripted calls as a spawned actor, each
                // addressed to its own Id.
                l_global.StartAction("Play_Horn");
                l_global.SetVariable("EngineRpm", 900);
                l_global.SetState("Weather", "Sunny");
                Assert.Contains($"StartAction({k_horn}, object {l_global.Id}", l_host.Log);
                Assert.Contains($"SetVariable3(EngineRpm = 900, object {l_global.Id})", l_host.Log);
                Assert.Contains($"SetVariable4(Weather = Sunny, object {l_global.Id})", l_host.Log);
            }
        }

        [Fact]
        public void ListenerFollowsItsObject()
        {
            using (var l_host = new Host())
            {
                var l_object = l_host.Spawn("listener", o => o.AddComponent(new AudioListenerComponent()));
                // The listener's id is not exposed, so it is read back from the CreateListener log
                // line; group 1 holds the number after "listener".
                string l_id = Regex.Match(l_host.Log, "CreateListener\\(context \\d+\\) -> 0 \\(listener (\\d+)\\)").Groups[1].Value;

                l_host.Frames(1);
                // After a starting frame the object moves two units along z and faces +x. One 1/60
                // s frame gives velocity 2 / (1/60) = 120 on z, and up is reported as 0, 1, 0.
                l_object.WorldPosition = new Vector3(0, 0, 2);
                l_object.Front = new Vector3(1, 0, 0);
                l_host.Frames(1);
                Assert.Contains($"SetListenerPosition({l_id}, 0, 0, 2)", l_host.Log);
                Assert.Contains($"SetListenerOrientation({l_id}, front 1, 0, 0, up 0, 1, 0)", l_host.Log);
                Assert.Contains($"SetListenerVelocity({l_id}, 0, 0, 120)", l_host.Log);

                l_host.World.Destroy(l_object);
                Assert.Contains($"DestroyListener({l_id})", l_host.Log);
            }
        }

        [Fact]
        public void ActionStartsOnceOnTheActorElseOnTheGlobalActor()
        {
            using (var l_host = new Host())
            {
                AudioActorComponent l_actor = null;
                l_host.Spawn("car", o =>
                {
                    l_actor = o.AddComponent(new AudioActorComponent());
                    // The car carries both an actor and an action component; the siren below has
                    // only an action component.
                    o.AddComponent(new AudioActionComponent()).Action = k_horn;
                });
                l_host.Spawn("siren", o => o.AddComponent(new AudioActionComponent()).Action = k_horn);
                // Two frames give a repeated start the chance to show up, yet each pattern must
                // match once. The car's start goes to its own actor; the siren has no actor, so
                // its start goes to the global actor. The trailing comma keeps an id from matching
                // a longer id that begins with it.
                l_host.Frames(2);

                Assert.Single(Regex.Matches(l_host.Log, $"StartAction\\({k_horn}, object {l_actor.Id},"));
                Assert.Single(Regex.Matches(l_host.Log, $"StartAction\\({k_horn}, object {l_host.GlobalActorId},"));
            }
        }

        [Fact]
        public void GameParameterSendsItsValueToTheActorElseTheGlobalActor()
        {
            using (var l_host = new Host())
            {
                var l_parameter = l_host.Audio.GetComponent<AudioGameParameterComponent>();
                // Choosing a parameter sends its current value at once. MasterVolume starts at 80
                // and goes to the global actor, as the audio object has no AudioActorComponent.
                l_parameter.Parameter = l_parameter.GameParameters["MasterVolume"];
                Assert.Contains($"SetVariable3(MasterVolume = 80, object {l_host.GlobalActorId})", l_host.Log);
                l_parameter.CurrentValue = 50;
                Assert.Contains($"SetVariable3(MasterVolume = 50, object {l_host.GlobalActorId})", l_host.Log);
                // MasterVolume's range is 0 to 100.
                Assert.Equal(new[] { 0f, 100f }, new[] { l_parameter.MinValue, l_parameter.MaxValue });

                AudioActorComponent l_actor = null;
                AudioGameParameterComponent l_rpm = null;
                l_host.Spawn("car", o =>
                {
                    l_actor = o.AddComponent(new AudioActorComponent());
                    l_rpm = o.AddComponent(new AudioGameParameterComponent());
                });
                // The car has its own actor, so EngineRpm's value of 800 goes to that actor
                // instead.
                l_rpm.Parameter = l_rpm.GameParameters["EngineRpm"];
                Assert.Contains($"SetVariable3(EngineRpm = 800, object {l_actor.Id})", l_host.Log);

                // While MuteAllSounds is set, a new value is not forwarded, so no "MasterVolume =
                // 30" line appears; Host.Dispose clears the switch.
                VoxSoundSystemDebug.MuteAllSounds = true;
                l_parameter.CurrentValue = 30;
                Assert.DoesNotContain("MasterVolume = 30", l_host.Log);
            }
        }

        [Fact]
        public void StateIsSentToTheActorElseTheGlobalActorAndAgainOnActivate()
        {
            using (var l_host = new Host())
            {
                var l_state = l_host.Audio.GetComponent<AudioStateComponent>();
                l_state.StateSet = l_state.StateSets["Weather"];
                // The chosen state set fills States, and Weather offers Sunny then Rain in that
                // order.
                Assert.Equal(new[] { "Sunny", "Rain" }, l_state.States.Keys);
                l_state.State = l_state.States["Rain"];
                Assert.Contains($"SetVariable4(Weather = Rain, object {l_host.GlobalActorId})", l_host.Log);

                AudioActorComponent l_actor = null;
                l_host.Spawn("car", o =>
                {
                    l_actor = o.AddComponent(new AudioActorComponent());
                    var l_saved = o.AddComponent(new AudioStateComponent());
                    l_saved.StateSet = l_saved.StateSets["Weather"];
                    // State set and state are chosen before the object joins the world. The value
                    // still reaches the car's actor, so a saved state is sent when the component
                    // activates.
                    l_saved.State = "Sunny";
                });
                Assert.Contains($"SetVariable4(Weather = Sunny, object {l_actor.Id})", l_host.Log);
            }
        }

        [Fact]
        public void DebugSwitchesMuteAndPauseEveryContext()
        {
            using (var l_host = new Host())
            {
                // Muting sends MasterVolume 0 to the global actor and unmuting sends the
                // parameter's value of 80 back.
                VoxSoundSystemDebug.MuteAllSounds = true;
                Assert.Contains($"SetVariable3(MasterVolume = 0, object {l_host.GlobalActorId})", l_host.Log);
                VoxSoundSystemDebug.MuteAllSounds = false;
                Assert.Contains($"SetVariable3(MasterVolume = 80, object {l_host.GlobalActorId})", l_host.Log);

                // Pausing the master bus starts the pause action on the global actor and clearing
                // it starts resume.
                VoxSoundSystemDebug.PauseMasterBus = true;
                Assert.Contains($"StartAction({k_pause}, object {l_host.GlobalActorId}", l_host.Log);
                VoxSoundSystemDebug.PauseMasterBus = false;
                Assert.Contains($"StartAction({k_resume}, object {l_host.GlobalActorId}", l_host.Log);
            }
        }

        [Fact]
        public void ExposedParameterIsReadOnlyWhileExposed()
        {
            using (var l_host = new Host())
            {
                // ElapsedPlaybackDuration is passed as a ulong id to the expose, get and remove
                // calls.
                const ulong k_elapsed = (ulong)ContainerParameters.ElapsedPlaybackDuration;
                var l_actor = SpawnActor(l_host, "car");
                l_actor.StartAction("Play_Horn");
                float l_value;

                Assert.True(VoxSoundSystemFramework.AddVssExposedInternalParameters(l_actor.Id, "Play_Horn", k_elapsed));
                // After sleeping 30 ms the value must be at least 30, which fits a duration
                // counted in milliseconds; 10000 is a loose upper bound.
                Thread.Sleep(30);
                Assert.True(VoxSoundSystemFramework.GetVssInternalParameterValue(l_actor.Id, "Play_Horn", k_elapsed, out l_value));
                Assert.InRange(l_value, 30f, 10000f);

                // An action the actor never started can't be exposed or read. After removal, the
                // horn's value can no longer be read either.
                Assert.False(VoxSoundSystemFramework.AddVssExposedInternalParameters(l_actor.Id, "Unknown", k_elapsed));
                Assert.False(VoxSoundSystemFramework.GetVssInternalParameterValue(l_actor.Id, "Unknown", k_elapsed, out l_value));
                Assert.True(VoxSoundSystemFramework.RemoveVssExposedInternalParameters(l_actor.Id, "Play_Horn", k_elapsed));
                Assert.False(VoxSoundSystemFramework.GetVssInternalParameterValue(l_actor.Id, "Play_Horn", k_elapsed, out l_value));
            }
        }

        [Fact]
        public void PositionalOneShotStartsAKnownActionInTheContext()
        {
            using (var l_host = new Host())
            {
                ulong l_context = l_host.Audio.GetComponent<AudioContextComponent>().Id;
                // The one-shot takes a label, a position and a context id. A known label logs
                // StartAction0 on the context's id with the position; an unknown label logs
                // nothing, so the pattern matches once.
                VoxSoundSystemFramework.StartVssAction("Play_Horn", 4, 5, 6, l_context);
                VoxSoundSystemFramework.StartVssAction("Unknown", 1, 1, 1, l_context);

                Assert.Single(Regex.Matches(l_host.Log, "StartAction0\\("));
                Assert.Contains($"StartAction0({k_horn}, object {l_context}, at 4, 5, 6)", l_host.Log);
            }
        }
    }
}
