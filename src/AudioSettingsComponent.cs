/*
 * Application-level audio settings. The constructor reads the framework's user parameters into
 * m_vssUserParameters, keyed by parameter name. These are exposed as dynamic properties through
 * IPropertyProvider and as performance options. OnCreate loads the editor setup info from the
 * setup bank path parameter, registers as a performance option applier, and only then initializes
 * the framework. OnDestroy shuts the framework down. In the editor a file watcher reloads the
 * setup bank when its file changes. Every method other than CurrentLogLevel's getter,
 * GetPropertyNames and ProvidesAllUnknownProperties checks for a headless application and does
 * nothing or returns false or null there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Ixtarex.Engine;
using Ixtarex.Logs;
using Ixtarex.Templates;
using Ixtarex.Util;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioSettingsComponent")]
    [KeepInHeadlessMode(true)]
    public class AudioSettingsComponent : AbstractSettingsComponent, IPerformanceOptionApplier, IPropertyProvider, IVssFileSystemChangeHandler
    {
        [Choice("LogLevels")]
        public LogLevel CurrentLogLevel
        {
            get
            {
                // The getter always asks the framework, even when headless.
                return VoxSoundSystemFramework.GetLogLevel();
            }

            set
            {
                // In a headless application the new level is not applied.
                if(GameApplication.Instance.Args.Headless) { }
                else
                {
                    VoxSoundSystemFramework.SetLogLevel(value);
                }
            }
        }
        private VssFileSystemListener m_fileSystemChangeListener;

        /// <summary>
        /// Maps each LogLevel name to its value for the CurrentLogLevel choice list. It is only
        /// built in OnCreate.
        /// </summary>
        private Dictionary<string, LogLevel> m_logLevels;

        /// <summary>
        /// Filled in the constructor and stays empty when headless. Later entries with the same
        /// name overwrite earlier ones.
        /// </summary>
        private Dictionary<string, IVssUserParameter> m_vssUserParameters = new Dictionary<string, IVssUserParameter>();

        [TemplateIgnore(true)]
        public Dictionary<string, LogLevel> LogLevels
        {
            get
            {
                return m_logLevels;
            }
        }

        public event EventHandler PropertyProviderChanged;

        public AudioSettingsComponent()
        {
            // When headless, nothing is read or subscribed, so every lookup on m_vssUserParameters
            // misses.
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                PropertyProviderChanged += OnPropertyProviderChanged;

                // Bypass OnCreate as we dont really want to have to initialize the framework for all components
                GetVssUserParameters();
            }
        }

        protected override void OnCreate()
        {
            if (GameApplication.Instance.Args.Headless)
            {
                // Dont initialize the framework if we are running headless
            }
            else
            {
                base.OnCreate();

                m_logLevels = new Dictionary<string, LogLevel>();
                foreach (LogLevel l_enumValue in Enum.GetValues(typeof(LogLevel)))
                {
                    m_logLevels.Add(l_enumValue.ToString(), l_enumValue);
                }

                foreach (KeyValuePair<string, IVssUserParameter> l_keyValue in m_vssUserParameters)
                {
                    // Editor setup info must be loaded from the setup bank path before the
                    // framework is initialized below.
                    if (l_keyValue.Value.GetParameterDefinition() == VssUserParameterDefinition.SetupBankPath)
                    {
                        VoxSoundSystemFramework.LoadEditorSetupInfo((string)l_keyValue.Value.GetParameterValue());
                    }
                }

                World.GetApplicationSystem<PerformanceOptionSystem>().AddApplier(this);

                // Initialize runs only after the setup info has been loaded and the applier
                // registered.
                VoxSoundSystemFramework.Initialize();

                if (MainLoop.IsEditor)
                {
                    // Monitor the resource folder of Audio to detect bank changes
                    string l_audioResourcesFolder = VoxSoundSystemFramework.GetAudioResourcesRootFullPath();
                    if (l_audioResourcesFolder != null)
                    {
                        // Watches the same bank file pattern as AudioBankComponent. OnChanged
                        // filters the events down to the setup bank.
                        m_fileSystemChangeListener = new VssFileSystemListener(l_audioResourcesFolder, "*.vssbnk");
                        m_fileSystemChangeListener.RegisterFileSystemChangeHandler(this);
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            if (GameApplication.Instance.Args.Headless)
            {
                // Dont uninitialize the framework we didnt need it
            }
            else
            {
                PropertyProviderChanged -= OnPropertyProviderChanged;
                World.GetApplicationSystem<PerformanceOptionSystem>().RemoveApplier(this);
                if (MainLoop.IsEditor)
                {
                    m_fileSystemChangeListener?.UnregisterFileSystemChangeHandler(this);
                }
                // The framework is shut down before the log level map is cleared.
                VoxSoundSystemFramework.CleanShutdown();
                m_logLevels.Clear();

                base.OnDestroy();
            }
        }

        /// <summary>
        /// Returns the value of the first SetupBankPath entry found while enumerating the
        /// dictionary. Returns null when headless or when there is no such entry.
        /// </summary>
        private string GetSetupBankRelativeFileName()
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                foreach (KeyValuePair<string, IVssUserParameter> l_keyValue in m_vssUserParameters)
                {
                    if (l_keyValue.Value.GetParameterDefinition() == VssUserParameterDefinition.SetupBankPath)
                    {
                        return (string)l_keyValue.Value.GetParameterValue();
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Reload loads the editor setup info, then the data bank from the same relative path. The
        /// bank id returned is not kept.
        /// </summary>
        private void ReloadBank()
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                string l_bankPath = GetSetupBankRelativeFileName();
                if (l_bankPath != null)
                {
                    VoxSoundSystemFramework.LoadEditorSetupInfo(l_bankPath);
                    VoxSoundSystemFramework.LoadDataBank(l_bankPath);
                }
            }
        }

        private void GetVssUserParameters()
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                // Each user parameter is read by index, from 0 up to one less than the count, as
                // its type, definition and string value.
                int l_countOfUserParams = VoxSoundSystemFramework.GetUserParametersCount();

                for (int l_index = 0; l_index < l_countOfUserParams; ++l_index)
                {
                    VssUserParameterType l_paramType = (VssUserParameterType)VoxSoundSystemFramework.GetUserParameterType(l_index);
                    VssUserParameterDefinition l_paramDefinition = (VssUserParameterDefinition)VoxSoundSystemFramework.GetUserParameterDefinition(l_index);
                    string l_paramValue = VoxSoundSystemFramework.GetUserParameterValue(l_index);

                    // Override the value to bank info path
                    if (l_paramDefinition == VssUserParameterDefinition.SetupBankPath)
                    {
                        // Whatever value the framework reported for this definition is discarded
                        // in favour of this fixed path.
                        l_paramValue = "Audio/setup.vssbnk";
                    }
                        
                    // Parameters the helper cannot build, signalled by null, are neither stored
                    // nor applied.
                    IVssUserParameter l_param = VssUserParameterHelper.CreateUserParameter(l_paramType, l_paramDefinition, l_paramValue);
                    if (l_param != null)
                    {
                        string l_paramName = VssUserParameterHelper.GetUserParameterName(l_paramDefinition);

                        m_vssUserParameters[l_paramName] = l_param;

                        // Apply the user param to obtain the system default values
                        VoxSoundSystemFramework.SetUserParameter((int)l_paramDefinition, (int)l_paramType, l_paramValue);
                    }
                }
            }
        }
        /// <summary>
        /// Returns false when headless or for a name not in m_vssUserParameters. Otherwise it
        /// stores the value and returns true. When the parameter is the setup bank path, the editor
        /// setup info is reloaded from the new value.
        /// </summary>
        public bool ApplyPerformanceOption(string setting, object value)
        {
            
            if(GameApplication.Instance.Args.Headless) { return false; }
            else
            {
                if (m_vssUserParameters.ContainsKey(setting))
                {
                    m_vssUserParameters[setting].SetParameterValue(setting, value);

                    if (m_vssUserParameters[setting].GetParameterDefinition() == VssUserParameterDefinition.SetupBankPath)
                    {
                        VoxSoundSystemFramework.LoadEditorSetupInfo((string)m_vssUserParameters[setting].GetParameterValue());
                    }
                }
                else { return false; }
            }

            return true;
        }

        #region IProperty
        public IEnumerable<string> GetPropertyNames()
        {
            // Returns the dictionary's live key collection, which is empty when headless.
            return m_vssUserParameters.Keys;
        }

        public bool ProvidesAllUnknownProperties()
        {
            // Always true, headless or not.
            return true;
        }

        public bool HasProperty(string name)
        {
            if(GameApplication.Instance.Args.Headless)
            {
                return false;
            }
            else
            {
                return m_vssUserParameters.ContainsKey(name);
            }
        }

        public Type GetPropertyType(string name)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                if (m_vssUserParameters.ContainsKey(name))
                {
                    return m_vssUserParameters[name].GetPropertyType();
                }
            }

            return null;
        }

        public object GetPropertyValue(string name)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                if (m_vssUserParameters.ContainsKey(name))
                {
                    return m_vssUserParameters[name].GetParameterValue();
                }
            }

            return null;
        }

        public IEnumerable<Attribute> GetPropertyAttributes(string name)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                if (m_vssUserParameters.ContainsKey(name))
                {
                    return m_vssUserParameters[name].GetParameterAttributes();
                }
            }

            return null;
        }

        public void SetPropertyValue(string name, object value)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                // A null value removes the parameter, so it vanishes from GetPropertyNames and
                // later lookups. A non-null value for an unknown name is ignored.
                if (value != null)
                {
                    if (m_vssUserParameters.ContainsKey(name))
                    {
                        m_vssUserParameters[name].SetParameterValue(name, value);
                    }
                }
                else
                {
                    m_vssUserParameters.Remove(name);
                }
            }
        }
        #endregion

        /// <summary>
        /// Subscribed in the constructor and unsubscribed in OnDestroy, with an empty body.
        /// </summary>
        void OnPropertyProviderChanged(object sender, EventArgs e)
        {
        }

        public void OnChanged(FileSystemEventArgs e)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                // Verify if the bank changed is ours
                string l_bankPath = GetSetupBankRelativeFileName();
                if (l_bankPath != null)
                {
                    string l_filteringBankPathResult = VoxSoundSystemFramework.ExtractFileNameFromPath(l_bankPath);
                    string l_eventPathResult = VoxSoundSystemFramework.ExtractFileNameFromPath(e.Name);

                    // Only the names returned by ExtractFileNameFromPath for the setup bank path
                    // and the event's file are compared.
                    if (l_filteringBankPathResult != null && l_eventPathResult != null && (l_filteringBankPathResult.CompareTo(l_eventPathResult) == 0))
                    {
                        // Only content changes reload the setup bank. Deletions are not acted on
                        // here, unlike in AudioBankComponent.
                        if (e.ChangeType == WatcherChangeTypes.Changed)
                        {
                            // The reload is posted to the application's context instead of running
                            // inside the watcher callback.
                            GameApplication.Instance.Context.Post(_ =>
                            {
                                ReloadBank(); // this will take care of resetting and reappling the bank
                            }, null);
                        }
                    }
                }
            }
        }

        public void OnRenamed(RenamedEventArgs e)
        {
            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                // Verify if the bank changed is ours
                string l_bankPath = GetSetupBankRelativeFileName();
                if (l_bankPath != null)
                {
                    string l_filteringBankPathResult = VoxSoundSystemFramework.ExtractFileNameFromPath(l_bankPath);

                    // Renames trigger no reload.
                    if (l_filteringBankPathResult != null)
                    {
                        // Since we currently cant rename banks, we dont have to refresh when renames happen
                        string l_eventName = e.Name;
                    }
                }
            }
        }

        public void OnError(ErrorEventArgs e)
        {
            // No error to handle

            if(GameApplication.Instance.Args.Headless) { }
            else
            {
                // The exception and the bank file name are read but lead to no action.
                if (e.GetException() != null)
                {
                    string l_bankPath = GetSetupBankRelativeFileName();
                    if (l_bankPath != null)
                    {
                        string l_filteringBankPathResult = VoxSoundSystemFramework.ExtractFileNameFromPath(l_bankPath);
                    }
                }
            }
        }
    }
}
