namespace Microsoft.WindowsAppSDK.Runtime.Packages.DDLM
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.DDLM.X86
    internal class X86
    {
        // "Microsoft.WinAppRuntime.DDLM.2.6.5.0-x8_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.2.6.5.0-x8_8wekyb3d8bbwe";
    }
}

namespace Microsoft.WindowsAppSDK.Runtime.Packages.DDLM
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.DDLM.X64
    internal class X64
    {
        // "Microsoft.WinAppRuntime.DDLM.2.6.5.0-x6_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.2.6.5.0-x6_8wekyb3d8bbwe";
    }
}

namespace Microsoft.WindowsAppSDK.Runtime.Packages.DDLM
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Packages.DDLM.Arm64
    internal class Arm64
    {
        // "Microsoft.WinAppRuntime.DDLM.2.6.5.0-a6_8wekyb3d8bbwe"
        internal const string PackageFamilyName = "Microsoft.WinAppRuntime.DDLM.2.6.5.0-a6_8wekyb3d8bbwe";
    }
}
