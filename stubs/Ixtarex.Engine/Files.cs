// Stand-in of the Ixtarex engine: its file system, over real files under the data path.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Ixtarex.Engine
{
    internal static class DataFiles
    {
        public static string FullPath(string name)
        {
            return Path.Combine(GameApplication.Instance.GetSystem<FileSystemManager>().DataPath, name);
        }
    }

    public static class GlfStream
    {
        public static bool Exists(string path)
        {
            return File.Exists(DataFiles.FullPath(path));
        }
    }

    public static class AssetStream
    {
        /// <summary>
        /// Reads a data file whole; the stand-in keeps no cache.
        /// </summary>
        public static string ReadAllText(string path, bool cache)
        {
            return File.ReadAllText(DataFiles.FullPath(path));
        }
    }

    /// <summary>
    /// Handles over files for native code: mode 0 reads, 1 writes; a zero handle when the file can't be opened.
    /// </summary>
    public static class NativeFileSystem
    {
        public static IntPtr OpenFile(string name, int mode)
        {
            try
            {
                var l_stream = mode == 0 ? File.OpenRead(DataFiles.FullPath(name)) : File.Create(DataFiles.FullPath(name));
                return GCHandle.ToIntPtr(GCHandle.Alloc(l_stream));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public static void CloseFile(IntPtr file)
        {
            var l_handle = GCHandle.FromIntPtr(file);
            ((FileStream)l_handle.Target).Dispose();
            l_handle.Free();
        }
    }

    public static class NativeFile
    {
        private static FileStream Stream(IntPtr file)
        {
            return (FileStream)GCHandle.FromIntPtr(file).Target;
        }

        public static unsafe int Read(IntPtr file, IntPtr buffer, uint size)
        {
            return Stream(file).Read(new Span<byte>((void*)buffer, (int)size));
        }

        public static unsafe int Write(IntPtr file, IntPtr buffer, uint size)
        {
            Stream(file).Write(new ReadOnlySpan<byte>((void*)buffer, (int)size));
            return (int)size;
        }

        /// <summary>
        /// Seeks from the start (0), the position (1) or the end (2); 0 on success, -1 on failure.
        /// </summary>
        public static int Seek(IntPtr file, int offset, int seekMode)
        {
            try
            {
                Stream(file).Seek(offset, (SeekOrigin)seekMode);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int Tell(IntPtr file)
        {
            return (int)Stream(file).Position;
        }

        public static int GetSize(IntPtr file)
        {
            return (int)Stream(file).Length;
        }
    }
}
