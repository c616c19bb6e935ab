/*
 * Keeps the native library name in one constant, so every reference to it uses the same value.
 */
namespace Ixtarex.VSS
{
    internal static class NativeVSSFramework
    {
        // Constants

        public const string DllName = "NativeVSSFramework";
    }
}
