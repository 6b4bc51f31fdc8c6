using System.Runtime.InteropServices;
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>
    /// The import that AutoInitialize.AccessWindowsAppSDK calls: loading the Windows App SDK's
    /// runtime DLL next to the app is what the call is for.
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true)]
        internal static extern int WindowsAppRuntime_EnsureIsLoaded();
    }
}
