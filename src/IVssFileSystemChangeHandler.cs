using System.IO;

namespace Ixtarex.VSS
{
    /// <summary>
    /// File system watch event support interface for private use.
    /// </summary>
    internal interface IVssFileSystemChangeHandler
    {
        /// <summary>
        /// Each method takes the argument type of the matching FileSystemWatcher event.
        /// </summary>
        void OnChanged(FileSystemEventArgs e);
        void OnRenamed(RenamedEventArgs e);
        void OnError(ErrorEventArgs e);
    }
}
