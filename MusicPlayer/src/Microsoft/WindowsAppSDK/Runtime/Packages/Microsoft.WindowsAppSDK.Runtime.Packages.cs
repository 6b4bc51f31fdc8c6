namespace Microsoft.WindowsAppSDK.Runtime.Packages
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.Framework
    internal class Framework
    {
        // "Microsoft.WindowsAppRuntime.2_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "Microsoft.WindowsAppRuntime.2_8wekyb3d8bbwe";
    }
}

namespace Microsoft.WindowsAppSDK.Runtime.Packages
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.Main
    internal class Main
    {
        // "MicrosoftCorporationII.WinAppRuntime.Main.2_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "MicrosoftCorporationII.WinAppRuntime.Main.2_8wekyb3d8bbwe";
    }
}

namespace Microsoft.WindowsAppSDK.Runtime.Packages
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.Singleton
    internal class Singleton
    {
        // "MicrosoftCorporationII.WinAppRuntime.Singleton_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "MicrosoftCorporationII.WinAppRuntime.Singleton_8wekyb3d8bbwe";
    }
}
