using System.Diagnostics.CodeAnalysis;
using System;
using System.Globalization;
using Microsoft.Win32.SafeHandles;
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>
    /// The AutoInitialize class is the entry point of the library.
    /// </summary>
    internal class AutoInitialize
    {
        // Load the Windows App SDK library.
        internal static void AccessWindowsAppSDK()
        {
            // Set the paths to load for DDLMs
            Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", AppContext.BaseDirectory);
            Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY_PID", Environment.ProcessId.ToString(CultureInfo.InvariantCulture));
            // Bootstrap Windows App SDK
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
