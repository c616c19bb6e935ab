/*
 * Declares P/Invoke entry points into a native sound library and exposes each one through a static
 * wrapper. It also keeps static label-to-GUID tables, loaded from JSON description files, so
 * callers can start actions and query parameters by readable label. In the other direction, the
 * static constructor gives the native side callbacks for logging, file access and TCP sockets;
 * these are built on engine services and System.Net.Sockets, and socket objects are tracked in
 * static dictionaries under small integer handles. Nearly every callback and label-based helper
 * checks the application's headless flag, and when it is set does nothing or returns a neutral
 * value. An instance carries only an optional native handle that is released through the dispose
 * pattern; all other state is static and shared by the whole process. CleanShutdown calls the
 * native shutdown first and then stops and forgets every tracked socket.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using MonoTouch;
using Ixtarex.Engine;
using Ixtarex.Logs;
using Ixtarex.Templates;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;

namespace Ixtarex.VSS
{
    public class VoxSoundSystemFramework : IDisposable, INativeReference
    {
        #region Extra variables

        /// <summary>
        /// All 64 bits are set, so this equals UInt64.MaxValue.
        /// </summary>
        public const UInt64 invalidComponentId = 0xFFFFFFFFFFFFFFFF; // INVALID_COMPONENT_ID

        /// <summary>
        /// The label-to-GUID and GUID-to-label maps for actor templates, actions, containers and
        /// platform profiles come in pairs. LoadEditorSetupInfo and LoadEditorBankInfo fill both
        /// sides of a pair in the same loop. A later load overwrites an entry with the same key
        /// instead of throwing.
        /// </summary>
        public static Dictionary<string, string> actorTemplateLabeltoGUID = new Dictionary<string, string>();
        public static Dictionary<string, string> actorTemplateGUIDtoLabel = new Dictionary<string, string>();
        public static Dictionary<string, string> actionLabeltoGUID = new Dictionary<string, string>();
        public static Dictionary<string, string> actionGUIDtoLabel = new Dictionary<string, string>();
        public static Dictionary<string, string> containerLabeltoGUID = new Dictionary<string, string>();
        public static Dictionary<string, string> containerGUIDtoLabel = new Dictionary<string, string>();
        public static Dictionary<string, string> platformProfilesLabeltoGUID = new Dictionary<string, string>();
        public static Dictionary<string, string> platformProfilesGUIDtoLabel = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by label and filled from the "game_parameters" section of a setup file. Default,
        /// maximum and minimum are set only where the JSON supplies them.
        /// </summary>
        public static Dictionary<string, AudioVariableDefinition> variableDefinitions = new Dictionary<string, AudioVariableDefinition>();
        /// <summary>
        /// Keyed by label; each definition lists its state labels in the order they appear in the
        /// file.
        /// </summary>
        public static Dictionary<string, AudioStateSetDefinition> stateSetDefinitions = new Dictionary<string, AudioStateSetDefinition>();

        /// <summary>
        /// Registry of context components keyed by their Id; it changes only through AddContext and
        /// RemoveContext, or through the live dictionary returned by GetContexts.
        /// </summary>
        private static Dictionary<UInt64, AudioContextComponent> audioContextComponents = new Dictionary<UInt64, AudioContextComponent>();

        #endregion

        #region Callbacks

        // Callbacks - small Framework
        private static LogFunc NativeLogDelegate = NativeLog;
        /// <summary>
        /// These static fields keep the delegate objects reachable for the life of the process. The
        /// native side holds function pointers made from them, and a collected delegate would leave
        /// those pointers dangling. Static field initializers run before the static constructor
        /// body, so every field is set by the time it is registered.
        /// </summary>
        private static FileSystemOpenFileFunc OpenFileDelegate = OpenFile;
        private static FileSystemCloseFileFunc CloseFileDelegate = CloseFile;
        private static FileReadFunc FileReadDelegate = FileRead;
        private static FileWriteFunc FileWriteDelegate = FileWrite;
        private static FileSeekFunc FileSeekDelegate = FileSeek;
        private static FileTellFunc FileTellDelegate = FileTell;
        private static FileGetSizeFunc FileGetSizeDelegate = FileGetSize;
        private static TcpListenerCreateFunc TcpListenerCreateDelegate = TcpListenerCreate;
        private static TcpListenerDestroyFunc TcpListenerDestroyDelegate = TcpListenerDestroy;
        private static TcpListenerListenFunc TcpListenerListenDelegate = TcpListenerListen;
        private static TcpListenerAcceptFunc TcpListenerAcceptDelegate = TcpListenerAccept;
        private static TcpClientCloseFunc TcpClientCloseDelegate = TcpClientClose;
        private static TcpClientIsConnectedFunc TcpClientIsConnectedDelegate = TcpClientIsConnected;
        private static TcpClientReadFunc TcpClientReadDelegate = TcpClientRead;
        private static TcpClientWriteFunc TcpClientWriteDelegate = TcpClientWrite;

        // TCP socket callbacks stuff
        static IntPtr s_tcpClientIdx = IntPtr.Zero;
        /// <summary>
        /// Handle counters for the TCP callbacks. Each create or accept adds one before using the
        /// value, so the first handle is 1 and zero stays free to mean "none". Handles are never
        /// reused, not even after CleanShutdown clears the tables.
        /// </summary>
        static IntPtr s_tcpListenerIdx = IntPtr.Zero;
        /// <summary>
        /// Maps each handle to its socket object. A listener slot holds null from TcpListenerCreate
        /// until TcpListenerListen stores a started listener in it.
        /// </summary>
        static Dictionary<IntPtr, TcpClient> s_tcpClientInstances = new Dictionary<IntPtr, TcpClient>();
        static Dictionary<IntPtr, TcpListener> s_tcpListenerInstances = new Dictionary<IntPtr, TcpListener>();

        /// <summary>
        /// Threshold that NativeLog applies to native messages; it changes only through
        /// SetLogLevel.
        /// </summary>
        static Ixtarex.Logs.LogLevel s_currentLogLevel = Ixtarex.Logs.LogLevel.Warning; // Current log level

        #endregion

        #region Constructor

        /// <summary>
        /// Native object pointer for this instance. It is zero until InitSelf sets it and becomes
        /// zero again after CloseHandle destructs it.
        /// </summary>
        [TemplateIgnore(true)]
        private IntPtr self;

        /// <summary>
        /// Set by Dispose(bool) so that a second call does nothing.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// When false, disposing this instance does not destruct the native object.
        /// </summary>
        private bool autoDestroy = true;

        /// <summary>
        /// Leaves self at zero, so INativeReference.Self throws until a derived class calls
        /// InitSelf.
        /// </summary>
        public VoxSoundSystemFramework()
        {
        }

        #endregion

        #region Native functions P/invoke

        /// <summary>
        /// Every import uses the cdecl convention and the library name from
        /// NativeVSSFramework.DllName. String parameters use the default P/Invoke string
        /// marshalling.
        /// </summary>
        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_Destruct(IntPtr self);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_Commit();

        /// <summary>
        /// Native bool results are marshalled as a single byte (U1) rather than the four-byte
        /// default for bool.
        /// </summary>
        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_RegisterLogCallbacks(LogFunc logFunc);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_RegisterFileSystemCallbacks(FileSystemOpenFileFunc fileSystemOpenFileFunc,
            FileSystemCloseFileFunc fileSystemCloseFileFunc,
            FileReadFunc fileReadFunc,
            FileWriteFunc fileWriteFunc,
            FileSeekFunc fileSeekFunc,
            FileTellFunc fileTellFunc,
            FileGetSizeFunc fileGetSizeFunc);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_RegisterTcpSocketCallbacks(TcpListenerCreateFunc tcpListenerCreateFunc,
            TcpListenerDestroyFunc tcpListenerDestroyFunc,
            TcpListenerListenFunc tcpListenerListenFunc,
            TcpListenerAcceptFunc tcpListenerAcceptFunc,
            TcpClientCloseFunc tcpClientCloseFunc,
            TcpClientIsConnectedFunc tcpClientIsConnectedFunc,
            TcpClientReadFunc tcpClientReadFunc,
            TcpClientWriteFunc tcpClientWriteFunc);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_Initialize();

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_InitializeVss();

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_Shutdown();

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern UInt32 VoxSoundSystemFramework_LoadDataBank(string inBankFilePath);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_UnloadDataBank(UInt32 inDataBank);

        /// <summary>
        /// The _private imports take raw pointers and write their results through them. The public
        /// CreateContext and CreateListener pin managed out variables and pass their addresses.
        /// </summary>
        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_CreateContext_private(IntPtr outContextID, IntPtr outGlobalActorID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_DestroyContext_private(UInt64 inContextID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern UInt64 VoxSoundSystemFramework_StartAction(string inActionGUID, UInt64 inActorID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern UInt64 VoxSoundSystemFramework_StartAction0(string inActionGUID, float x, float y, float z, UInt64 inContextID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern UInt64 VoxSoundSystemFramework_CreateActor(UInt64 inContextID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern UInt64 VoxSoundSystemFramework_CreateActor0(string inActorTemplateGUID, UInt64 inContextID);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_DestroyActor(UInt64 inActorId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetActorPosition(UInt64 inActorID, float x, float y, float z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetActorDirection(UInt64 inActorID, float x, float y, float z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetActorVelocity(UInt64 inActorID, float x, float y, float z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_CreateListener_private(IntPtr outListenerID, UInt64 inContextId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_DestroyListener_private(UInt64 inListenerId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetListenerPosition(UInt64 inListenerID, float x, float y, float z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetListenerOrientation(UInt64 inListenerID, float front_x, float front_y, float front_z, float up_x, float up_y, float up_z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetListenerVelocity(UInt64 inListenerID, float x, float y, float z);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable(UInt32 inVariableId, int inIntValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable0(UInt32 inVariableId, float inFloatValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable1(UInt32 inVariableId, string inStringValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable2(string inVariableName, int inIntValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable3(string inVariableName, float inFloatValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetVariable4(string inVariableName, string inStringValue, UInt64 objectId);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_AddExposedInternalParameters(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParametersMask);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_RemoveExposedInternalParameters(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParametersMask);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool VoxSoundSystemFramework_GetExposedInternalParameterValue(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParameterId, IntPtr outValue);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_GetUserParametersCount();

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_GetUserParameterType(int index);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_GetUserParameterDefinition(int index);

        /// <summary>
        /// Returns a pointer to a native string; GetUserParameterValue copies it into a managed
        /// string.
        /// </summary>
        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr VoxSoundSystemFramework_GetUserParameterValue(int index);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern void VoxSoundSystemFramework_SetUserParameter(int definition, int type, string value);

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_SuspendEngine();

        [DllImport(NativeVSSFramework.DllName, CallingConvention = CallingConvention.Cdecl)]
        static extern int VoxSoundSystemFramework_ResumeEngine();

        #endregion

        #region Native functions wrappers

        /// <summary>
        /// Each wrapper in this region forwards its arguments unchanged and returns the native
        /// result without interpreting it. None of them checks the headless flag, unlike most
        /// helpers further down.
        /// </summary>
        public static void Commit()
        {
            VoxSoundSystemFramework_Commit();
        }

        public static bool RegisterLogCallbacks(LogFunc logFunc)
        {
            return VoxSoundSystemFramework_RegisterLogCallbacks(logFunc);
        }

        public static bool RegisterFileSystemCallbacks(FileSystemOpenFileFunc fileSystemOpenFileFunc,
            FileSystemCloseFileFunc fileSystemCloseFileFunc,
            FileReadFunc fileReadFunc,
            FileWriteFunc fileWriteFunc,
            FileSeekFunc fileSeekFunc,
            FileTellFunc fileTellFunc,
            FileGetSizeFunc fileGetSizeFunc)
        {
            return VoxSoundSystemFramework_RegisterFileSystemCallbacks(fileSystemOpenFileFunc, fileSystemCloseFileFunc, fileReadFunc, fileWriteFunc, fileSeekFunc, fileTellFunc, fileGetSizeFunc);
        }

        public static bool RegisterTcpSocketCallbacks(TcpListenerCreateFunc tcpListenerCreateFunc,
            TcpListenerDestroyFunc tcpListenerDestroyFunc,
            TcpListenerListenFunc tcpListenerListenFunc,
            TcpListenerAcceptFunc tcpListenerAcceptFunc,
            TcpClientCloseFunc tcpClientCloseFunc,
            TcpClientIsConnectedFunc tcpClientIsConnectedFunc,
            TcpClientReadFunc tcpClientReadFunc,
            TcpClientWriteFunc tcpClientWriteFunc)
        {
            return VoxSoundSystemFramework_RegisterTcpSocketCallbacks(tcpListenerCreateFunc, tcpListenerDestroyFunc, tcpListenerListenFunc, tcpListenerAcceptFunc, tcpClientCloseFunc, tcpClientIsConnectedFunc, tcpClientReadFunc, tcpClientWriteFunc);
        }

        public static void SetEnabled([MarshalAs(UnmanagedType.U1)] bool enabled)
        {
            VoxSoundSystemFramework_SetEnabled(enabled);
        }

        public static void Initialize()
        {
            VoxSoundSystemFramework_Initialize();
        }

        /// <summary>
        /// Returns the native int status as is.
        /// </summary>
        public static int InitializeVss()
        {
            return VoxSoundSystemFramework_InitializeVss();
        }

        public static void Shutdown()
        {
            VoxSoundSystemFramework_Shutdown();
        }

        /// <summary>
        /// The returned UInt32 is the value that UnloadDataBank later takes back.
        /// </summary>
        public static UInt32 LoadDataBank(string inBankFilePath)
        {
            return VoxSoundSystemFramework_LoadDataBank(inBankFilePath);
        }

        public static void UnloadDataBank(UInt32 inDataBank)
        {
            VoxSoundSystemFramework_UnloadDataBank(inDataBank);
        }

        protected static int CreateContext_private(IntPtr outContextID, IntPtr outGlobalActorID)
        {
            return VoxSoundSystemFramework_CreateContext_private(outContextID, outGlobalActorID);
        }

        protected static void DestroyContext_private(UInt64 inContextID)
        {
            VoxSoundSystemFramework_DestroyContext_private(inContextID);
        }

        /// <summary>
        /// Two overloads. One starts the action on an actor; the other starts it at a world
        /// position inside a context. Both take the action's GUID, not its label; StartVssAction
        /// and StartActionFromLabel do the label translation.
        /// </summary>
        public static UInt64 StartAction(string inActionGUID, UInt64 inActorID)
        {
            return VoxSoundSystemFramework_StartAction(inActionGUID, inActorID);
        }

        public static UInt64 StartAction(string inActionGUID, float x, float y, float z, UInt64 inContextID)
        {
            return VoxSoundSystemFramework_StartAction0(inActionGUID, x, y, z, inContextID);
        }

        public static UInt64 CreateActor(UInt64 inContextID)
        {
            return VoxSoundSystemFramework_CreateActor(inContextID);
        }

        /// <summary>
        /// The overloads differ only in whether an actor template GUID is passed to the native
        /// call.
        /// </summary>
        public static UInt64 CreateActor(string inActorTemplateGUID, UInt64 inContextID)
        {
            return VoxSoundSystemFramework_CreateActor0(inActorTemplateGUID, inContextID);
        }

        public static void DestroyActor(UInt64 inActorId)
        {
            VoxSoundSystemFramework_DestroyActor(inActorId);
        }

        public static void SetActorPosition(UInt64 inActorID, float x, float y, float z)
        {
            VoxSoundSystemFramework_SetActorPosition(inActorID, x, y, z);
        }

        public static void SetActorDirection(UInt64 inActorID, float x, float y, float z)
        {
            VoxSoundSystemFramework_SetActorDirection(inActorID, x, y, z);
        }

        public static void SetActorVelocity(UInt64 inActorID, float x, float y, float z)
        {
            VoxSoundSystemFramework_SetActorVelocity(inActorID, x, y, z);
        }

        protected static int CreateListener_private(IntPtr outListenerID, UInt64 inContextId)
        {
            return VoxSoundSystemFramework_CreateListener_private(outListenerID, inContextId);
        }

        protected static void DestroyListener_private(UInt64 inListenerId)
        {
            VoxSoundSystemFramework_DestroyListener_private(inListenerId);
        }

        public static void SetListenerPosition(UInt64 inListenerID, float x, float y, float z)
        {
            VoxSoundSystemFramework_SetListenerPosition(inListenerID, x, y, z);
        }

        /// <summary>
        /// Takes a front vector and an up vector, three components each, in the order the native
        /// function expects.
        /// </summary>
        public static void SetListenerOrientation(UInt64 inListenerID, float front_x, float front_y, float front_z, float up_x, float up_y, float up_z)
        {
            VoxSoundSystemFramework_SetListenerOrientation(inListenerID, front_x, front_y, front_z, up_x, up_y, up_z);
        }

        public static void SetListenerVelocity(UInt64 inListenerID, float x, float y, float z)
        {
            VoxSoundSystemFramework_SetListenerVelocity(inListenerID, x, y, z);
        }

        /// <summary>
        /// Six overloads cover a variable addressed by numeric id or by name, with an int, float or
        /// string value. Each maps to a differently named native export because the C exports
        /// cannot be overloaded. objectId is passed through unchanged.
        /// </summary>
        public static void SetVariable(UInt32 inVariableId, int inIntValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable(inVariableId, inIntValue, objectId);
        }

        public static void SetVariable(UInt32 inVariableId, float inFloatValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable0(inVariableId, inFloatValue, objectId);
        }

        public static void SetVariable(UInt32 inVariableId, string inStringValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable1(inVariableId, inStringValue, objectId);
        }

        public static void SetVariable(string inVariableName, int inIntValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable2(inVariableName, inIntValue, objectId);
        }

        public static void SetVariable(string inVariableName, float inFloatValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable3(inVariableName, inFloatValue, objectId);
        }

        public static void SetVariable(string inVariableName, string inStringValue, UInt64 objectId)
        {
            VoxSoundSystemFramework_SetVariable4(inVariableName, inStringValue, objectId);
        }

        /// <summary>
        /// These three take the exposed object's GUID. The Vss-prefixed methods below accept a
        /// label and translate it with GetGUIDFromLabel.
        /// </summary>
        public static bool AddExposedInternalParameters(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParametersMask)
        {
            return VoxSoundSystemFramework_AddExposedInternalParameters(inActorID, inExposedObjectGUID, inParametersMask);
        }

        public static bool RemoveExposedInternalParameters(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParametersMask)
        {
            return VoxSoundSystemFramework_RemoveExposedInternalParameters(inActorID, inExposedObjectGUID, inParametersMask);
        }

        /// <summary>
        /// outValue must point to writable memory for the native side to fill.
        /// GetVssInternalParameterValue passes the address of a local float.
        /// </summary>
        public static bool GetExposedInternalParameterValue(UInt64 inActorID, string inExposedObjectGUID, UInt64 inParameterId, IntPtr outValue)
        {
            return VoxSoundSystemFramework_GetExposedInternalParameterValue(inActorID, inExposedObjectGUID, inParameterId, outValue);
        }

        public static int GetUserParametersCount()
        {
            return VoxSoundSystemFramework_GetUserParametersCount();
        }

        public static int GetUserParameterType(int index)
        {
            return VoxSoundSystemFramework_GetUserParameterType(index);
        }

        public static int GetUserParameterDefinition(int index)
        {
            return VoxSoundSystemFramework_GetUserParameterDefinition(index);
        }

        /// <summary>
        /// Marshal.PtrToStringAnsi copies the native bytes into a new managed string and returns
        /// null for a zero pointer.
        /// </summary>
        public static string GetUserParameterValue(int index)
        {
            return Marshal.PtrToStringAnsi(VoxSoundSystemFramework_GetUserParameterValue(index));
        }

        public static void SetUserParameter(int definition, int type, string value)
        {
            VoxSoundSystemFramework_SetUserParameter(definition, type, value);
        }

        /// <summary>
        /// SuspendEngine and ResumeEngine both return the native int status without checking it.
        /// </summary>
        public static int SuspendEngine()
        {
            return VoxSoundSystemFramework_SuspendEngine();
        }

        public static int ResumeEngine()
        {
            return VoxSoundSystemFramework_ResumeEngine();
        }

        #endregion

        #region Native reference and disposal

        /// <summary>
        /// Explicit interface implementation, so Self can only be reached through an
        /// INativeReference reference. It throws ObjectDisposedException whenever self is zero,
        /// which covers both an instance that was never initialized and one whose handle has been
        /// destructed.
        /// </summary>
        [TemplateIgnore(true)]
        IntPtr INativeReference.Self
        {
            get
            {
                if (self == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("Object " + GetType().Name + " is disposed.");
                }

                return self;
            }
        }

        /// <summary>
        /// Raised only on an explicit Dispose, before the native handle is closed, so subscribers
        /// can still read Self.
        /// </summary>
        protected event Action Disposing;

        /// <summary>
        /// Stores the native handle. With autoDestroy false, the instance does not own the handle:
        /// CloseHandle skips destruction, and finalization is suppressed so the finalizer's warning
        /// never prints for it.
        /// </summary>
        protected void InitSelf(IntPtr _self, bool autoDestroy = true)
        {
            self = _self;
            this.autoDestroy = autoDestroy;
            if (!autoDestroy)
            {
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Destructs only a non-zero handle that this instance owns, then zeroes self so a repeated
        /// call does nothing.
        /// </summary>
        private void CloseHandle()
        {
            if (self != IntPtr.Zero && autoDestroy)
            {
                VoxSoundSystemFramework_Destruct(self);
                self = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Runs the disposing path and then suppresses finalization, so a disposed instance never
        /// prints the finalizer warning.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Routes through the explicit interface implementation so that both entry points share one
        /// path.
        /// </summary>
        public void Dispose()
        {
            ((IDisposable)this).Dispose();
        }

        /// <summary>
        /// The disposed flag ensures the event and the handle release happen at most once.
        /// Disposing is raised only when disposing is true, while CloseHandle runs in both cases.
        /// An override that skips the base call leaves the handle in place.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Action handler = Disposing;
                    if (handler != null)
                    {
                        handler.Invoke();
                    }
                }

                CloseHandle();
                disposed = true;
            }
        }

        /// <summary>
        /// Only writes a warning. It does not call Dispose(false), so the native handle of an owned
        /// instance that was never disposed is not released here.
        /// </summary>
        ~VoxSoundSystemFramework()
        {
            Console.WriteLine("WARNING: Object of type VoxSoundSystemFramework was not disposed");
        }

        #endregion

        #region Log functions P/Invoke callbacks

        /// <summary>
        /// Levels as the native side reports them. NativeLog maps Fatal, Error, Warning and Debug
        /// onto the engine's LogLevel and sends everything else, including Info, as Verbose.
        /// </summary>
        public enum LogLevel : int
        {
            Invalid = -1,
            Debug = 0,
            Info = 1,
            Warning = 2,
            Error = 3,
            Fatal = 4,
            None = 5
        }

        /// <summary>
        /// Callback signatures the native side calls. The file callbacks receive the IntPtr that
        /// OpenFile returned and treat it as an opaque handle.
        /// </summary>
        public delegate IntPtr FileSystemOpenFileFunc(string filename, int openMode);

        public delegate void FileSystemCloseFileFunc(IntPtr file);

        public delegate int FileReadFunc(IntPtr file, IntPtr outBuffer, UInt32 readSize);

        public delegate int FileWriteFunc(IntPtr file, IntPtr inBuffer, UInt32 writeSize);

        public delegate int FileSeekFunc(IntPtr file, int offset, int seekMode);

        public delegate int FileTellFunc(IntPtr file);

        public delegate int FileGetSizeFunc(IntPtr file);

        public delegate void LogFunc(string tag, VoxSoundSystemFramework.LogLevel errorLevel, string message);

        /// <summary>
        /// For the TCP callbacks the IntPtr values are not addresses. They are integer keys into
        /// s_tcpListenerInstances and s_tcpClientInstances, and zero means that no object was
        /// produced.
        /// </summary>
        public delegate IntPtr TcpListenerCreateFunc();

        public delegate void TcpListenerDestroyFunc(IntPtr tcpListener);

        public delegate bool TcpListenerListenFunc(IntPtr tcpListener, string host, int port);

        public delegate IntPtr TcpListenerAcceptFunc(IntPtr tcpListener);

        public delegate void TcpClientCloseFunc(IntPtr tcpClient);

        public delegate bool TcpClientIsConnectedFunc(IntPtr tcpClient);

        public delegate int TcpClientReadFunc(IntPtr tcpClient, IntPtr outBuffer, UInt32 readSize);

        public delegate int TcpClientWriteFunc(IntPtr tcpClient, IntPtr inBuffer, UInt32 writeSize);

        #endregion

        #region Local functions

        /// <summary>
        /// Static constructor
        /// </summary>
        static VoxSoundSystemFramework()
        {
            // A static constructor runs once, before the first use of any static member or the
            // first instance. When headless, no callbacks are registered with the native side. The
            // three boolean registration results are not checked.
            if (!GameApplication.Instance.Args.Headless)
            {
                RegisterLogCallbacks(NativeLogDelegate);
                RegisterFileSystemCallbacks(OpenFileDelegate, CloseFileDelegate, FileReadDelegate, FileWriteDelegate, FileSeekDelegate, FileTellDelegate, FileGetSizeDelegate);
                RegisterTcpSocketCallbacks(TcpListenerCreateDelegate, TcpListenerDestroyDelegate, TcpListenerListenDelegate, TcpListenerAcceptDelegate, TcpClientCloseDelegate, TcpClientIsConnectedDelegate, TcpClientReadDelegate, TcpClientWriteDelegate);
            }
        }


        /// <summary>
        /// Does nothing when headless. Otherwise the native Shutdown runs before any socket is
        /// touched, then every stored listener is stopped and every stored client closed. Null
        /// listener slots, created but never started, are skipped. The handle counters are not
        /// reset.
        /// </summary>
        public static void CleanShutdown()
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                Shutdown();


                // Stop and clear all tcp listeners
                foreach (var listener in s_tcpListenerInstances)
                {
                    if (listener.Value != null)
                    {
                        listener.Value.Stop();
                    }
                }

                // Each table is cleared after its loop rather than inside it, because a Dictionary
                // cannot be modified while it is being enumerated.
                s_tcpListenerInstances.Clear();

                // Stop and clear all tcp clients
                foreach (var client in s_tcpClientInstances)
                {
                    if (client.Value != null)
                    {
                        client.Value.Close();
                    }
                }

                s_tcpClientInstances.Clear();
            }
        }

        /// <summary>
        /// fixed pins both out variables so the native call can write through their addresses. The
        /// int status comes back unchanged, and the two outputs hold whatever the native side
        /// wrote.
        /// </summary>
        public unsafe static int CreateContext(out UInt64 outContextID, out UInt64 outGlobalActorID)
        {
            int retVal;
            fixed (UInt64* pOutContextId = &outContextID)
            {
                fixed (UInt64* pOutGlobalActorId = &outGlobalActorID)
                {
                    retVal = VoxSoundSystemFramework_CreateContext_private((IntPtr)pOutContextId, (IntPtr)pOutGlobalActorId);
                }
            }

            return retVal;
        }

        public static void DestroyContext(UInt64 contextID)
        {
            VoxSoundSystemFramework_DestroyContext_private(contextID);
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when a component with the same Id is already
        /// registered.
        /// </summary>
        public static void AddContext(AudioContextComponent audioContextComponent)
        {
            audioContextComponents.Add(audioContextComponent.Id, audioContextComponent);
        }

        /// <summary>
        /// Removing an Id that is not present just returns false, and that result is ignored.
        /// </summary>
        public static void RemoveContext(UInt64 audioContextComponentId)
        {
            audioContextComponents.Remove(audioContextComponentId);
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. Changes made by the caller alter the registry,
        /// and an AddContext or RemoveContext call during the caller's enumeration invalidates the
        /// enumerator.
        /// </summary>
        public static Dictionary<UInt64, AudioContextComponent> GetContexts()
        {
            return audioContextComponents;
        }

        /// <summary>
        /// Uses the same pinning as CreateContext, here for a single out value.
        /// </summary>
        public unsafe static int CreateListener(out UInt64 outListenerID, UInt64 inContextId)
        {
            int retVal;
            fixed (UInt64* pOutUserData = &outListenerID)
            {
                retVal = VoxSoundSystemFramework_CreateListener_private((IntPtr)pOutUserData, inContextId);
            }

            return retVal;
        }

        public static void DestroyListener(UInt64 listenerID)
        {
            VoxSoundSystemFramework_DestroyListener_private(listenerID);
        }

        /// <summary>
        /// Merges game parameters, platforms, state sets, actor templates and actions from a setup
        /// description into the static tables. Every section is optional. The method returns
        /// without changes when headless or when the file does not exist.
        /// </summary>
        public static void LoadEditorSetupInfo(string setupBankFileName)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                if (!GlfStream.Exists(setupBankFileName))
                {
                    return;
                }

                // The file must be a JSON array whose second element is an object holding the
                // sections. Any other shape throws from the index or from the cast.
                JObject sInfo = (JObject)(JArray.Parse(AssetStream.ReadAllText(setupBankFileName, false))[1]);

                // childToken is reused for nested lookups inside the loops. foreach evaluates its
                // collection expression only once, so reassigning the variable does not disturb
                // the enumeration in progress.
                JToken childToken;

                if (sInfo.TryGetValue("game_parameters", out childToken))
                {
                    // foreach casts each element to JObject, so a non-object entry throws
                    // InvalidCastException.
                    foreach (JObject game_parameter in childToken)
                    {
                        AudioVariableDefinition variable = new AudioVariableDefinition();
                        variable.Label = (string)game_parameter["label"];

                        if (game_parameter.TryGetValue("properties", out childToken))
                        {
                            JObject properties = (JObject)childToken;
                            if (properties.TryGetValue("default_value", out childToken))
                            {
                                // Convert.ToSingle goes through JToken's IConvertible support, so
                                // a JSON integer such as 5 becomes 5.0f just as a JSON float does.
                                variable.Default = Convert.ToSingle(childToken);
                            }

                            if (properties.TryGetValue("max_value", out childToken))
                            {
                                variable.Maximum = Convert.ToSingle(childToken);
                            }
                            
                            if (properties.TryGetValue("min_value", out childToken))
                            {
                                variable.Minimum = Convert.ToSingle(childToken);
                            }

                            // Remove followed by Add acts as an overwrite; Add alone would throw
                            // for a label seen earlier in this file or in a previous load. A
                            // parameter without a "properties" object is not stored at all.
                            variableDefinitions.Remove(variable.Label);
                            variableDefinitions.Add(variable.Label, variable);
                        }
                    }
                }

                if (sInfo.TryGetValue("platforms", out childToken))
                {
                    foreach (JObject profile in childToken)
                    {
                        string id = (string)profile["id"];
                        string label = (string)profile["label"];
                        // Only the key of each map is removed before adding. Loading label "L"
                        // with id "A" and later "L" with id "B" leaves L→B in the label map, while
                        // the GUID map holds both A→L and B→L.
                        platformProfilesLabeltoGUID.Remove(label);
                        platformProfilesLabeltoGUID.Add(label, id);
                        platformProfilesGUIDtoLabel.Remove(id);
                        platformProfilesGUIDtoLabel.Add(id, label);
                    }
                }

                if (sInfo.TryGetValue("state_sets", out childToken))
                {
                    foreach (JObject state_set in childToken)
                    {
                        AudioStateSetDefinition stateSet = new AudioStateSetDefinition();
                        stateSet.Label = (string)state_set["label"];

                        if (state_set.TryGetValue("states", out childToken))
                        {
                            // A state set without a "states" array is not stored; otherwise its
                            // states keep the order they have in the file.
                            JArray states = (JArray)childToken;
                            stateSet.States = new List<string>();

                            foreach (JObject state in states)
                            {
                                // GetValue returns null when a state has no "label", and calling
                                // ToObject on that null throws NullReferenceException.
                                string stateName = state.GetValue("label").ToObject<string>();
                                stateSet.States.Add(stateName);
                            }

                            stateSetDefinitions.Remove(stateSet.Label);
                            stateSetDefinitions.Add(stateSet.Label, stateSet);
                        }
                    }
                }

                // LoadEditorBankInfo reads actor templates and actions into the same maps, so
                // whichever file loads last wins for a shared label or id.
                if (sInfo.TryGetValue("actor_templates", out childToken))
                {
                    foreach (JObject actor_template in childToken)
                    {
                        string id = (string)actor_template["id"];
                        string label = (string)actor_template["label"];
                        actorTemplateLabeltoGUID.Remove(label);
                        actorTemplateLabeltoGUID.Add(label, id);
                        actorTemplateGUIDtoLabel.Remove(id);
                        actorTemplateGUIDtoLabel.Add(id, label);
                    }
                }

                if (sInfo.TryGetValue("actions", out childToken))
                {
                    foreach (JObject action in childToken)
                    {
                        string id = (string)action["id"];
                        string label = (string)action["label"];
                        actionLabeltoGUID.Remove(label);
                        actionLabeltoGUID.Add(label, id);
                        actionGUIDtoLabel.Remove(id);
                        actionGUIDtoLabel.Add(id, label);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same file layout and skip rules as LoadEditorSetupInfo. It merges actor
        /// templates and actions, plus containers, which only this loader fills.
        /// </summary>
        public static void LoadEditorBankInfo(string bankFileName)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                if (!GlfStream.Exists(bankFileName))
                {
                    return;
                }

                JObject sInfo = (JObject)(JArray.Parse(AssetStream.ReadAllText(bankFileName, false))[1]);

                JToken childToken;
                if (sInfo.TryGetValue("actor_templates", out childToken))
                {
                    foreach (JObject actor_template in childToken)
                    {
                        string id = (string)actor_template["id"];
                        string label = (string)actor_template["label"];
                        actorTemplateLabeltoGUID.Remove(label);
                        actorTemplateLabeltoGUID.Add(label, id);
                        actorTemplateGUIDtoLabel.Remove(id);
                        actorTemplateGUIDtoLabel.Add(id, label);
                    }
                }

                if (sInfo.TryGetValue("actions", out childToken))
                {
                    foreach (JObject action in childToken)
                    {
                        string id = (string)action["id"];
                        string label = (string)action["label"];
                        actionLabeltoGUID.Remove(label);
                        actionLabeltoGUID.Add(label, id);
                        actionGUIDtoLabel.Remove(id);
                        actionGUIDtoLabel.Add(id, label);
                    }
                }

                if (sInfo.TryGetValue("containers", out childToken))
                {
                    foreach (JObject container in childToken)
                    {
                        string id = (string)container["id"];
                        string label = (string)container["label"];
                        containerLabeltoGUID.Remove(label);
                        containerLabeltoGUID.Add(label, id);
                        containerGUIDtoLabel.Remove(id);
                        containerGUIDtoLabel.Add(id, label);
                    }
                }
            }
        }

        internal static string GetAudioResourcesRootName()
        {
            return "Audio";
        }

        /// <summary>
        /// Example: with DataPath "/data" this returns "/data/Audio". It returns null when headless
        /// or when DataPath is null or empty.
        /// </summary>
        internal static string GetAudioResourcesRootFullPath()
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                string dataPath = GameApplication.Instance.GetSystem<FileSystemManager>().DataPath;
                if (!string.IsNullOrEmpty(dataPath))
                {
                    return dataPath + "/" + GetAudioResourcesRootName();
                }
            }

            return null;
        }

        /// <summary>
        /// Splits on both forward and back slashes and keeps the last segment, so
        /// "Audio\\sfx/boom.bank" gives "boom.bank". A path ending in a separator gives an empty
        /// string. Split always returns at least one element, so the index is never negative.
        /// Returns null when headless or when path is null.
        /// </summary>
        internal static string ExtractFileNameFromPath(string path)
        {
            if (!GameApplication.Instance.Args.Headless && path != null)
            {
                char[] separator = { '/', '\\' };
                var parts = path.Split(separator);
                var lastPart = parts.GetLength(0) - 1;
                return parts[lastPart];
            }

            return null;
        }

        /// <summary>
        /// Returns false when headless, when the label resolves to no GUID, or when the native call
        /// reports failure. Unlike the remove and get variants below, this one checks the headless
        /// flag.
        /// </summary>
        public static bool AddVssExposedInternalParameters(UInt64 inActorID, string targetObjectLabel, UInt64 inParametersMask)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                string UUID = GetGUIDFromLabel(targetObjectLabel);

                if (!string.IsNullOrEmpty(UUID))
                {
                    return AddExposedInternalParameters(inActorID, UUID, inParametersMask);
                }
            }

            return false;
        }

        /// <summary>
        /// Has no headless check. A label that is not found in the maps returns false without
        /// calling native code.
        /// </summary>
        public static bool RemoveVssExposedInternalParameters(UInt64 inActorID, string targetObjectLabel, UInt64 inParametersMask)
        {
            string UUID = GetGUIDFromLabel(targetObjectLabel);
            if (!string.IsNullOrEmpty(UUID))
            {
                return RemoveExposedInternalParameters(inActorID, UUID, inParametersMask);
            }

            return false;
        }

        /// <summary>
        /// outValue starts at -1 and keeps that value when the label is not found or the native
        /// call returns false. The native side writes into a local float, which needs no fixed
        /// because it lives on the stack, and the result is copied out only on success.
        /// </summary>
        public unsafe static bool GetVssInternalParameterValue(UInt64 inActorID, string targetObjectLabel, UInt64 parameterId, out float outValue)
        {
            outValue = -1;
            string UUID = GetGUIDFromLabel(targetObjectLabel);
            if (!string.IsNullOrEmpty(UUID))
            {
                float _outValue = outValue;
                bool bRet = GetExposedInternalParameterValue(inActorID, UUID, parameterId, (IntPtr)(&_outValue));

                if (bRet)
                {
                    outValue = _outValue;
                }

                return bRet;
            }

            return false;
        }

        /// <summary>
        /// Does nothing and reports nothing when headless or when the label is not in the action
        /// map. Example: if "boom" maps to id "X", this calls the positional StartAction with "X"
        /// and the given coordinates and context.
        /// </summary>
        public static void StartVssAction(string actionLabel, float x, float y, float z, UInt64 contextId)
        {
            if (!GameApplication.Instance.Args.Headless && actionLabeltoGUID.ContainsKey(actionLabel))
            {
                StartAction(actionLabeltoGUID[actionLabel], x, y, z, contextId);
            }
        }

        /// <summary>
        /// Searches containers, then actions, then actor templates, and the first match wins when a
        /// label appears in more than one map. Returns null when none match. A null label throws
        /// ArgumentNullException from ContainsKey.
        /// </summary>
        private static string GetGUIDFromLabel(string label)
        {
            if (containerLabeltoGUID.ContainsKey(label))
            {
                return containerLabeltoGUID[label];
            }
            else if (actionLabeltoGUID.ContainsKey(label))
            {
                return actionLabeltoGUID[label];
            }
            else if (actorTemplateLabeltoGUID.ContainsKey(label))
            {
                return actorTemplateLabeltoGUID[label];
            }

            return null;
        }

        /// <summary>
        /// These three start actions by fixed labels, which must be present in the action map
        /// loaded from a setup or bank file; otherwise nothing happens.
        /// </summary>
        public static void StopAllContainers(UInt64 actorId)
        {
            StartActionFromLabel("$stop_all_containers", actorId);
        }

        public static void PauseMasterBus(UInt64 actorId)
        {
            StartActionFromLabel("$pause_master_bus", actorId);
        }

        public static void ResumeMasterBus(UInt64 actorId)
        {
            StartActionFromLabel("$resume_master_bus", actorId);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException when the label has not been loaded; that
        /// exception is swallowed, so the call silently does nothing. Any other exception
        /// propagates.
        /// </summary>
        private static void StartActionFromLabel(string actionLabel, UInt64 actorId)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    StartAction(actionLabeltoGUID[actionLabel], actorId);
                }
                catch (KeyNotFoundException)
                {
                    // ignore
                }
            }
        }

        #endregion

        #region P/Invoke callbacks implementation

        /// <summary>
        /// Logging callback for the VSS Framework to print to the required output
        /// </summary>
        /// <param name="category">Category to write to</param>
        /// <param name="errorLevel">Error level of the log</param>
        /// <param name="log">Output log</param>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.LogFunc))]
        static void NativeLog(string category, LogLevel errorLevel, string log)
        {
            // When headless, every native message is dropped.
            if (!GameApplication.Instance.Args.Headless)
            {
                // When the threshold is None, the method returns before any level mapping.
                if (s_currentLogLevel == Ixtarex.Logs.LogLevel.None)
                {
                    // No logging, return
                    return;
                }

                // Verbose is the fallback for Info, Invalid, None and any value not listed in the
                // switch.
                Ixtarex.Logs.LogLevel glfLogLevel = Ixtarex.Logs.LogLevel.Verbose;

                switch (errorLevel)
                {
                    case LogLevel.Fatal:
                        glfLogLevel = Ixtarex.Logs.LogLevel.Fatal;
                        break;

                    case LogLevel.Error:
                        glfLogLevel = Ixtarex.Logs.LogLevel.Error;
                        break;

                    case LogLevel.Warning:
                        glfLogLevel = Ixtarex.Logs.LogLevel.Warning;
                        break;

                    case LogLevel.Debug:
                        glfLogLevel = Ixtarex.Logs.LogLevel.Debug;
                        break;

                    default: // Treat all others as verbose
                        break;
                }

                // Output the log only if less than or equal to current error level
                if (s_currentLogLevel >= glfLogLevel)
                {
                    // Reached when the threshold compares greater than or equal to the mapped
                    // level under the numeric order of the engine's LogLevel. The native category
                    // is passed as the entry's category.
                    Log.AddEntry(glfLogLevel, log, category);
                }
            }
        }

        /// <summary>
        /// Gets the current log level for VSS Framework logging.
        /// </summary>
        /// <returns>LogLevel for VSS Framework logging.</returns>
        public static Ixtarex.Logs.LogLevel GetLogLevel()
        {
            // Returns Warning until SetLogLevel changes it.
            return s_currentLogLevel;
        }

        /// <summary>
        /// Sets the current log level for VSS Framework logging
        /// </summary>
        /// <param name="errorLevel">Error level to set</param>

        public static void SetLogLevel(Ixtarex.Logs.LogLevel errorLevel)
        {
            // Ignored when headless, so the threshold then stays at its starting value of Warning.
            if (!GameApplication.Instance.Args.Headless)
            {
                s_currentLogLevel = errorLevel;
            }
        }

        //
        // File system callbacks
        //
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileSystemOpenFileFunc))]
        static IntPtr OpenFile(string filename, int openMode)
        {
            // When headless, the native side receives a zero handle instead of an open file.
            if (!GameApplication.Instance.Args.Headless)
            {
                return NativeFileSystem.OpenFile(filename, openMode);
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileSystemCloseFileFunc))]
        static void CloseFile(IntPtr file)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                NativeFileSystem.CloseFile(file);
            }
        }

        //
        // File callbacks
        //
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileReadFunc))]
        static int FileRead(IntPtr file, IntPtr buffer, UInt32 size)
        {
            // The headless results for the file callbacks are 0 for read, write and size, and -1
            // for seek and tell.
            if (!GameApplication.Instance.Args.Headless)
            {
                return NativeFile.Read(file, buffer, size);
            }
            else
            {
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileWriteFunc))]
        static int FileWrite(IntPtr file, IntPtr buffer, UInt32 size)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                return NativeFile.Write(file, buffer, size);
            }
            else
            {
                return 0;
            }
        }

        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileSeekFunc))]
        static int FileSeek(IntPtr file, int offset, int seekMode)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                // offset and seekMode are passed to NativeFile.Seek unchanged.
                return NativeFile.Seek(file, offset, seekMode);
            }
            else
            {
                return -1;
            }
        }

        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileTellFunc))]
        static int FileTell(IntPtr file)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                return NativeFile.Tell(file);
            }
            else
            {
                return -1;
            }
        }

        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.FileGetSizeFunc))]
        static int FileGetSize(IntPtr file)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                return NativeFile.GetSize(file);
            }
            else
            {
                return 0;
            }
        }

        //
        // TCP connection callbacks
        //
        /// <summary>
        /// Instantiates a tcp listener slot
        /// </summary>
        /// <returns>tcp listener index</returns>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpListenerCreateFunc))]
        static IntPtr TcpListenerCreate()
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                // The counter is incremented before use, so the first listener handle is 1. The
                // slot holds null until TcpListenerListen stores a started listener in it.
                s_tcpListenerIdx += 1;
                s_tcpListenerInstances[s_tcpListenerIdx] = null;
                return s_tcpListenerIdx;
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Destroy a tcp listener
        /// </summary>
        /// <param name="tcpListener">Listener index</param>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpListenerDestroyFunc))]
        static void TcpListenerDestroy(IntPtr tcpListener)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    // An unknown handle makes the indexer throw KeyNotFoundException, which the
                    // catch swallows. A slot still holding null is removed without calling Stop.
                    var tcpListenerInstance = s_tcpListenerInstances[tcpListener];
                    if (tcpListenerInstance != null)
                    {
                        tcpListenerInstance.Stop();
                    }

                    s_tcpListenerInstances.Remove(tcpListener);
                }
                catch (Exception)
                {
                } // Ignore
            }
        }

        /// <summary>
        /// Start listening on the specific host and port
        /// </summary>
        /// <param name="tcpListener">Index of tcp listener</param>
        /// <param name="host">Host information for listening</param>
        /// <param name="port">Port number to listen to</param>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpListenerListenFunc))]
        static bool TcpListenerListen(IntPtr tcpListener, string host, int port)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                // This lookup happens before the try. The value it fetches is replaced below by a
                // newly created listener.
                var tcpListenerInstance = s_tcpListenerInstances[tcpListener];

                try
                {
                    if (host == "0.0.0.0")
                    {
                        tcpListenerInstance = new TcpListener(System.Net.IPAddress.Any, port);
                    }
                    else
                    {
                        tcpListenerInstance = new TcpListener(System.Net.Dns.GetHostEntry(host).AddressList[0], port);
                    }

                    if (PlatformInfo.CurrentPlatform != PlatformInfo.PlatformType.iOS) // No such option for iOS
                    {
                        // IpTimeToLive is set to 1 on every platform except iOS.
                        tcpListenerInstance.Server.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.IpTimeToLive, 1);
                    }

                    // The slot is updated only after Start succeeds. A failed listen returns false
                    // and leaves the slot as it was.
                    tcpListenerInstance.Start();
                    s_tcpListenerInstances[tcpListener] = tcpListenerInstance;
                    return true;
                }
                catch (Exception)
                {
                } // Ignore
            }

            return false;
        }

        /// <summary>
        /// Accepts incoming connections on the listener
        /// </summary>
        /// <param name="tcpListener">Index of tcp listener</param>
        /// <returns>Index of TCP client - for a valid connection, 0 otherwise</returns>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpListenerAcceptFunc))]
        static IntPtr TcpListenerAccept(IntPtr tcpListener)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    var tcpListenerInstance = s_tcpListenerInstances[tcpListener];
                    // Pending keeps this call from blocking: with no connection waiting it returns
                    // zero at once, because AcceptTcpClient would otherwise block the native
                    // caller until a client connects.
                    if (tcpListenerInstance.Pending())
                    {
                        // Client handles come from their own counter, starting at 1, separate from
                        // the listener handles.
                        s_tcpClientIdx += 1;
                        s_tcpClientInstances[s_tcpClientIdx] = tcpListenerInstance.AcceptTcpClient();
                        return s_tcpClientIdx;
                    }
                }
                catch (Exception)
                {
                } // Ignore
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Closes TCP client instance
        /// </summary>
        /// <param name="tcpClient">Index of TCP client to be closed</param>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpClientCloseFunc))]
        static void TcpClientClose(IntPtr tcpClient)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    // Close runs before Remove. If the handle is unknown, the indexer throws,
                    // nothing is removed, and the exception is swallowed.
                    s_tcpClientInstances[tcpClient].Close();
                    s_tcpClientInstances.Remove(tcpClient);
                }
                catch (Exception)
                {
                } // Ignore
            }
        }

        /// <summary>
        /// Checks if Specified Client is still connected
        /// </summary>
        /// <param name="tcpClient">Index of TCP client</param>
        /// <returns>True if connected, false otherwise</returns>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpClientIsConnectedFunc))]
        static bool TcpClientIsConnected(IntPtr tcpClient)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    // An unknown handle throws inside the try, so the caller gets false.
                    return s_tcpClientInstances[tcpClient].Connected;
                }
                catch (Exception)
                {
                } // Ignore
            }

            return false;
        }

        /// <summary>
        /// Read from TCP client
        /// </summary>
        /// <param name="tcpClient"></param>
        /// <param name="outBuffer">Output buffer</param>
        /// <param name="readSize">Size of bytes to read</param>
        /// <returns>Number of bytes read</returns>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpClientReadFunc))]
        static int TcpClientRead(IntPtr tcpClient, IntPtr outBuffer, UInt32 readSize)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    var client = s_tcpClientInstances[tcpClient];

                    // Reads into a managed buffer of readSize bytes and copies only the bytes
                    // actually read to the native buffer. NetworkStream.Read blocks until data
                    // arrives and returns 0 once the remote end has closed. Example: readSize 1024
                    // with 300 bytes available copies 300 bytes and returns 300.
                    byte[] buffer = new byte[readSize];
                    int numberRead = client.GetStream().Read(buffer, 0, (int)readSize);

                    Marshal.Copy(buffer, 0, outBuffer, numberRead);

                    return numberRead;
                }
                catch (Exception)
                {
                } // Ignore
            }

            // -1 is returned when headless, for an unknown handle, or after any I/O exception.
            return -1;
        }

        /// <summary>
        /// Writes to TCP Client
        /// </summary>
        /// <param name="tcpClient"></param>
        /// <param name="inBuffer">Input buffer</param>
        /// <param name="writeSize">Size of bytes to write</param>
        /// <returns>Number of bytes written</returns>
        [MonoPInvokeCallback(typeof(VoxSoundSystemFramework.TcpClientWriteFunc))]
        static int TcpClientWrite(IntPtr tcpClient, IntPtr inBuffer, UInt32 writeSize)
        {
            if (!GameApplication.Instance.Args.Headless)
            {
                try
                {
                    var client = s_tcpClientInstances[tcpClient];
                    byte[] buffer = new byte[writeSize];
                    // Copies the native bytes into a managed array because NetworkStream.Write
                    // takes a byte[]. Write either sends every byte or throws, so success is
                    // reported as the full writeSize.
                    Marshal.Copy(inBuffer, buffer, 0, (int)writeSize);
                    client.GetStream().Write(buffer, 0, (int)writeSize);

                    return (int)writeSize;
                }
                catch (Exception)
                {
                } // Ignore
            }

            // -1 is returned when headless, for an unknown handle, or after any exception while
            // copying or writing.
            return -1;
        }
        #endregion

    }
}
