/*
 * Keeps one audio data bank loaded for the path in BankPath. Each set unloads the current bank and
 * loads the new one, and OnDestroy unloads it. In the editor it also watches *.vssbnk files under
 * the audio resources root. When a file whose name matches the bank's changes or is deleted, it
 * posts a reload or unload to the world's context instead of doing the work inside the watcher
 * callback.
 */
using System;
using System.IO;
using System.Threading;

using Ixtarex.Engine;
using Ixtarex.Logs;
using Ixtarex.Util;

namespace Ixtarex.VSS
{
    [Component("Audio/VSS/AudioBank")]
    [KeepInHeadlessMode(false)]
    class AudioBankComponent : Component, IVssFileSystemChangeHandler
    {
        protected string m_bankPath;

        [FileName("AudioBank", "info.vssbnk")]
        public string BankPath
        {
            get
            {
                return m_bankPath;
            }

            // Unload comes before load so the previous bank id is released first. Setting null
            // unloads and loads nothing.
            set
            {
                m_bankPath = value;
                UnloadBank();
                LoadBank();
            }
        }

        /// <summary>
        /// Holds k_nInvalidID whenever no bank is loaded. UnloadBank checks and restores it, which
        /// makes repeated unloads harmless.
        /// </summary>
        private uint m_bankId = k_nInvalidID;
        private const uint k_nInvalidID = 0xFFFFFFFF;

        private VssFileSystemListener m_fileSystemChangeListener;

        protected override void OnCreate()
        {
            base.OnCreate();

            if (MainLoop.IsEditor)
            {
                // Monitor the resource folder of Audio to detect bank changes
                string l_audioResourcesFolder = VoxSoundSystemFramework.GetAudioResourcesRootFullPath();
                // Without a resources root no watcher is created, and OnDestroy's null-conditional
                // call then skips unregistering.
                if(l_audioResourcesFolder != null)
                {
                    m_fileSystemChangeListener = new VssFileSystemListener(l_audioResourcesFolder,"*.vssbnk");
                    m_fileSystemChangeListener.RegisterFileSystemChangeHandler(this);
                }
            }
        }

        protected override void OnDestroy()
        {
            if (MainLoop.IsEditor)
            {
                m_fileSystemChangeListener?.UnregisterFileSystemChangeHandler(this);
            }
            UnloadBank();

            base.OnDestroy();            
        }

        private void LoadBank()
        {
            if (BankPath != null)
            {
                // Besides the data bank, the editor bank info is loaded from the same path.
                m_bankId = VoxSoundSystemFramework.LoadDataBank(BankPath);
                VoxSoundSystemFramework.LoadEditorBankInfo(BankPath);
            }
        }

        private void UnloadBank()
        {
            if (m_bankId != k_nInvalidID)
            {
                VoxSoundSystemFramework.UnloadDataBank(m_bankId);
                m_bankId = k_nInvalidID;
            }
        }

        public void OnChanged(FileSystemEventArgs e)
        {
            // Verify if the bank changed is ours
            string l_bankFileName = VoxSoundSystemFramework.ExtractFileNameFromPath(BankPath);
            string l_eventFileName = VoxSoundSystemFramework.ExtractFileNameFromPath(e.Name);

            // Only the names returned by ExtractFileNameFromPath are compared. A null on either
            // side, such as a null BankPath, means no match.
            if (l_bankFileName != null && l_eventFileName != null && ( l_bankFileName.CompareTo(l_eventFileName) == 0 ))
            {
                // A change reloads the bank and a deletion unloads it. Other change types are
                // ignored.
                if (e.ChangeType == WatcherChangeTypes.Changed)
                {
                    World.Context.Post(_ =>
                    {
                        LoadBank(); // this will take care of resetting and reappling the bank
                    }, null);
                }
                else if (e.ChangeType == WatcherChangeTypes.Deleted)
                {
                    World.Context.Post(_ =>
                    {
                        UnloadBank();
                    }, null);
                }
            }
        }

        /// <summary>
        /// Renames trigger no reload or unload.
        /// </summary>
        public void OnRenamed(RenamedEventArgs e)
        {
            if (BankPath != null)
            {
                // Since we currently cant rename banks, we dont have to refresh when renames happen
                var l_eventName = e.Name;
            }
        }

        /// <summary>
        /// Watcher errors are read and otherwise ignored.
        /// </summary>
        public void OnError(ErrorEventArgs e)
        {
            // No error to handle
            System.Exception l_exception = e.GetException();
        }
    }
}
