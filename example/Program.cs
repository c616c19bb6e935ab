// The short host example: it does the engine's part (application, settings, world, game objects with the audio
// components, main loop) and runs one host call per line of standard input.
//   dotnet run --project example -- DATA_DIR [--editor] [--headless]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Logs;

namespace Ixtarex.VSS.Example
{
    /// <summary>
    /// Holds the application, its settings component and one audio world whose game objects are
    /// looked up by the names typed on the command line. Main splits each input line on spaces and
    /// hands the words to Run, which answers with text to print or with null.
    /// </summary>
    internal class Program
    {
        private readonly GameApplication m_application;
        private readonly AudioSettingsComponent m_settings;
        private readonly World m_world;
        /// <summary>
        /// Game objects by command-line name. "audio" and "listener" are made in the constructor,
        /// spawn adds more and despawn removes them. A command that names an object absent from
        /// this map is answered with "unknown object".
        /// </summary>
        private readonly Dictionary<string, GameObject> m_objects = new Dictionary<string, GameObject>();

        /// <summary>
        /// Returns 2 when no data directory is given. Otherwise it returns 0 once standard input
        /// ends or a line reads quit; spaces around quit are trimmed.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Example DATA_DIR [--editor] [--headless]");
                return 2;
            }

            // The flags are looked for in the whole argument list, so they may follow DATA_DIR in
            // any order. args[0] is always taken as the data directory.
            MainLoop.IsEditor = args.Contains("--editor");
            var application = new GameApplication(Path.GetFullPath(args[0]), args.Contains("--headless"));
            var settings = new AudioSettingsComponent();
            settings.CurrentLogLevel = LogLevel.Debug; // as the saved settings say
            application.Settings.AddComponent(settings);

            var program = new Program(application, settings);
            string line;
            // ReadLine gives null at the end of input, which ends the loop just as quit does.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    // RemoveEmptyEntries drops runs of spaces, so "move  a 1 2 3" still gives five
                    // words. A blank line gives no words, and Run returns null for it.
                    string result = program.Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                    if (result != null)
                    {
                        Console.WriteLine(result);
                    }
                }
                catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
                {
                    // A word that doesn't parse (FormatException) or a missing word
                    // (IndexOutOfRangeException) only prints this, and the loop reads on. Any
                    // other exception is not caught here and leaves Main.
                    Console.WriteLine("bad arguments: " + line);
                }
            }

            // The audio world is destroyed before the application, the reverse of the order in
            // which they were made.
            program.m_world.Destroy();
            application.Destroy();
            return 0;
        }

        /// <summary>
        /// Attaches every component to the audio and listener objects, then adds both to the world
        /// and starts the world once. Objects spawned later join a world that is already running.
        /// </summary>
        private Program(GameApplication application, AudioSettingsComponent settings)
        {
            m_application = application;
            m_settings = settings;
            // The audio world takes its headless flag from the application's arguments, so both
            // worlds agree on it.
            m_world = new World(application.Args.Headless);

            var audio = Make("audio");
            audio.AddComponent(new AudioContextComponent());
            audio.AddComponent(new AudioGlobalActorComponent());
            audio.AddComponent(new AudioBankComponent());
            audio.AddComponent(new AudioGameParameterComponent());
            audio.AddComponent(new AudioStateComponent());
            Make("listener").AddComponent(new AudioListenerComponent());
            foreach (var gameObject in m_objects.Values)
            {
                m_world.Add(gameObject);
            }
            m_world.Start();
        }

        /// <summary>
        /// Registers the object under its name, replacing any object already stored there; Spawn
        /// checks for a taken name first. It does not add the object to the world.
        /// </summary>
        private GameObject Make(string name)
        {
            return m_objects[name] = new GameObject(m_world, name);
        }

        private static float Number(string text)
        {
            // The invariant culture makes "0.5" parse with a dot whatever the machine's locale. A
            // word that isn't a number throws FormatException, which Main reports.
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        private static Vector3 Vector(string[] words, int first)
        {
            // Reads three numbers starting at words[first]. For "move a 1 2 3" with first = 2 the
            // result is (1, 2, 3); fewer words throw IndexOutOfRangeException.
            return new Vector3(Number(words[first]), Number(words[first + 1]), Number(words[first + 2]));
        }

        /// <summary>
        /// A typed value from the command line: no word is null, "" is the empty string.
        /// </summary>
        private static object Value(string[] words, int index, Type type)
        {
            // A missing word becomes null instead of throwing, so "set NAME" with no value passes
            // null on.
            if (words.Length <= index)
            {
                return null;
            }
            // The two-character word "" stands for the empty string, because splitting on spaces
            // can never yield an empty word.
            string text = words[index] == "\"\"" ? "" : words[index];
            if (type == typeof(float))
            {
                return Number(text);
            }
            // Only float and bool are converted. Every other type gets the raw text, so an
            // int-typed name with the word 3 receives the string "3".
            return type == typeof(bool) ? bool.Parse(text) : (object)text;
        }

        private ulong ActorId(GameObject gameObject)
        {
            var actor = gameObject.GetComponent<AudioActorComponent>();
            // A per-object actor is preferred, then the global actor. An object with neither gives
            // ulong.MaxValue, which is passed to the framework calls as it is.
            return actor != null ? actor.Id : gameObject.GetComponent<AudioGlobalActorComponent>()?.Id ?? ulong.MaxValue;
        }

        /// <summary>
        /// Returns the reply to print, or null for none. The listed commands take an object name in
        /// words[1]. That name is resolved here once, so their cases below use target without a
        /// null check.
        /// </summary>
        private string Run(string[] words)
        {
            if (words.Length == 0)
            {
                return null;
            }

            GameObject target = null;
            // When one of these commands comes without a name, reading words[1] throws and Main
            // prints bad arguments.
            if ("despawn move turn action variable parameter state expose elapsed unexpose".Split(' ').Contains(words[0])
                && !m_objects.TryGetValue(words[1], out target))
            {
                return "unknown object: " + words[1];
            }

            // The single internal parameter that expose, elapsed and unexpose act on, cast to the
            // ulong that the framework calls take.
            const ulong k_elapsed = (ulong)ContainerParameters.ElapsedPlaybackDuration;
            GameObject audio;
            // "audio" is missing only after "despawn audio". bank and oneshot then get null from
            // the ?. calls and handle that case.
            m_objects.TryGetValue("audio", out audio);
            float elapsed;
            switch (words[0])
            {
                case "frames":
                    // Each pass runs the application's update and then one world frame of 1/60 s,
                    // so "frames 60" advances one simulated second.
                    for (int frame = 0; frame < int.Parse(words[1]); ++frame)
                    {
                        m_application.Update();
                        m_world.Update(1f / 60f);
                    }
                    return null;

                case "spawn":
                    return Spawn(words);

                case "despawn":
                    // The object's components are destroyed before its name leaves the map, after
                    // which spawn may reuse the name.
                    m_world.Destroy(target);
                    m_objects.Remove(words[1]);
                    return null;

                case "move":
                    target.WorldPosition = Vector(words, 2);
                    return null;

                case "turn":
                    target.Front = Vector(words, 2);
                    return null;

                case "action":
                case "variable":
                    return Script(target, words);

                case "parameter":
                    var parameter = target.GetComponent<AudioGameParameterComponent>();
                    // An unknown parameter name is answered before anything on the component
                    // changes.
                    if (parameter == null || !parameter.GameParameters.ContainsKey(words[2]))
                    {
                        return "no game parameter " + words[2] + " on " + words[1];
                    }
                    parameter.Parameter = parameter.GameParameters[words[2]];
                    parameter.CurrentValue = Number(words[3]);
                    return "min " + parameter.MinValue + " max " + parameter.MaxValue;

                case "state":
                    var state = target.GetComponent<AudioStateComponent>();
                    if (state == null || !state.StateSets.ContainsKey(words[2]))
                    {
                        return "no state set " + words[2] + " on " + words[1];
                    }
                    // StateSet is assigned before States is read. It stays assigned when the state
                    // name is then rejected.
                    state.StateSet = state.StateSets[words[2]];
                    if (!state.States.ContainsKey(words[3]))
                    {
                        return "no state " + words[3] + " in " + words[2];
                    }
                    state.State = state.States[words[3]];
                    return null;

                case "bank":
                    var bank = audio?.GetComponent<AudioBankComponent>();
                    if (bank == null)
                    {
                        return "no bank component";
                    }
                    bank.BankPath = words[1];
                    return null;

                case "oneshot":
                    var context = audio?.GetComponent<AudioContextComponent>();
                    // Words 2 to 4 are parsed as three numbers and passed as they are. Without an
                    // audio context the id passed is ulong.MaxValue.
                    VoxSoundSystemFramework.StartVssAction(words[1], Number(words[2]), Number(words[3]), Number(words[4]),
                        context?.Id ?? ulong.MaxValue);
                    return null;

                case "expose":
                    return VoxSoundSystemFramework.AddVssExposedInternalParameters(ActorId(target), words[2], k_elapsed).ToString();

                case "elapsed":
                    // The reply is the success flag followed by the value in invariant culture,
                    // for example "True 1.5".
                    bool read = VoxSoundSystemFramework.GetVssInternalParameterValue(ActorId(target), words[2], k_elapsed, out elapsed);
                    return read + " " + elapsed.ToString(CultureInfo.InvariantCulture);

                case "unexpose":
                    return VoxSoundSystemFramework.RemoveVssExposedInternalParameters(ActorId(target), words[2], k_elapsed).ToString();

                case "option":
                    // When the settings give no type for the name, the value is passed as text.
                    // The reply is ApplyOption's result, so an option that no applier handles
                    // prints False.
                    var type = m_settings.GetPropertyType(words[1]) ?? typeof(string);
                    return m_application.GetSystem<PerformanceOptionSystem>().ApplyOption(words[1], Value(words, 2, type)).ToString();

                case "settings":
                    // Prints one line per setting: name, type name, value in invariant culture,
                    // then the attribute class names in brackets, for example "NAME Single = 0.5
                    // [RangeAttribute]".
                    return string.Join(Environment.NewLine, m_settings.GetPropertyNames().Select(name =>
                        name + " " + m_settings.GetPropertyType(name).Name + " = "
                        + Convert.ToString(m_settings.GetPropertyValue(name), CultureInfo.InvariantCulture) + " "
                        + string.Join(" ", m_settings.GetPropertyAttributes(name).Select(a => "[" + a.GetType().Name + "]"))));

                case "set":
                    // Unknown names are refused here, unlike option, which passes any name on.
                    if (!m_settings.HasProperty(words[1]))
                    {
                        return "unknown setting: " + words[1];
                    }
                    // The value word is converted by the property's own type, so a bool setting
                    // needs true or false.
                    m_settings.SetPropertyValue(words[1], Value(words, 2, m_settings.GetPropertyType(words[1])));
                    return null;

                case "loglevel":
                    LogLevel level;
                    // A null LogLevels map refuses every name.
                    if (m_settings.LogLevels == null || !m_settings.LogLevels.TryGetValue(words[1], out level))
                    {
                        return "unknown log level: " + words[1];
                    }
                    m_settings.CurrentLogLevel = level;
                    return null;

                case "mute":
                    // Any second word other than "on" turns muting off; the same holds for pause.
                    VoxSoundSystemDebug.MuteAllSounds = words[1] == "on";
                    return null;

                case "pause":
                    VoxSoundSystemDebug.PauseMasterBus = words[1] == "on";
                    return null;

                case "play":
                case "stop":
                    // Only play and stop reach this case, so any word but play gives Stopped.
                    m_world.PlayMode = words[0] == "play" ? PlayMode.Playing : PlayMode.Stopped;
                    return null;

                case "focus":
                    // Only the exact word lost makes the application lose focus. Any other second
                    // word makes it gain focus.
                    if (words[1] == "lost")
                    {
                        m_application.LoseFocus();
                    }
                    else
                    {
                        m_application.GainFocus();
                    }
                    return null;

                default:
                    return "unknown command: " + words[0];
            }
        }

        /// <summary>
        /// spawn NAME TEMPLATE [ACTION]: an actor object, its components set as a saved scene sets them, then added.
        /// </summary>
        private string Spawn(string[] words)
        {
            // A taken name is refused before anything is built.
            if (m_objects.ContainsKey(words[1]))
            {
                return "object exists: " + words[1];
            }

            string template = words[2];
            // Make registers the name at once, so the object exists under that name even when the
            // reply reports an unknown action.
            var gameObject = Make(words[1]);
            var actor = gameObject.AddComponent(new AudioActorComponent());
            // The template and the other components are set before the object is added, so all of
            // them are in place when the world brings the object up.
            actor.InitializationTemplate = template;
            gameObject.AddComponent(new AudioGameParameterComponent());
            gameObject.AddComponent(new AudioStateComponent());
            string result = null;
            if (words.Length > 3)
            {
                string guid;
                // An unknown label is only reported: the action component is still added, and the
                // object still joins the world.
                if (!VoxSoundSystemFramework.actionLabeltoGUID.TryGetValue(words[3], out guid))
                {
                    result = "unknown action: " + words[3];
                }
                // The ?. skips the assignment when AddComponent returns null, which happens for a
                // component kept out of a headless world.
                gameObject.AddComponent(new AudioActionComponent())?.Action = guid;
            }
            m_world.Add(gameObject);
            return result;
        }

        /// <summary>
        /// action NAME LABEL, variable NAME LABEL VALUE: scripted calls on the object's actor, or the global actor.
        /// </summary>
        private string Script(GameObject target, string[] words)
        {
            var actor = target.GetComponent<AudioActorComponent>();
            var globalActor = target.GetComponent<AudioGlobalActorComponent>();
            // The "audio" object carries only the global actor, and spawned objects carry only a
            // per-object one. An object with neither gets an error reply.
            if (actor == null && globalActor == null)
            {
                return "no actor on " + words[1];
            }
            // Choosing the actor once and binding its two methods lets both commands share that
            // choice. The per-object actor wins when an object has both.
            Action<string> startAction = actor != null ? actor.StartAction : globalActor.StartAction;
            Action<string, float> setVariable = actor != null ? actor.SetVariable : globalActor.SetVariable;
            if (words[0] == "action")
            {
                startAction(words[2]);
            }
            else
            {
                // variable needs a fourth word, which is parsed as a number.
                setVariable(words[2], Number(words[3]));
            }
            return null;
        }
    }
}
