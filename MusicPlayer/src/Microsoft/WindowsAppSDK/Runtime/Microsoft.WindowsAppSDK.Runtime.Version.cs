namespace Microsoft.WindowsAppSDK.Runtime
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Identity
    internal class Identity
    {
        // "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US"
        internal const string Publisher = "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US";
        // "8wekyb3d8bbwe"
        internal const string PublisherId = "8wekyb3d8bbwe";
    }
}

namespace Microsoft.WindowsAppSDK.Runtime
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Runtime.Version
    internal class Version
    {
        // 2
        internal const ushort Major = 2;
        // 6
        internal const ushort Minor = 6;
        // 5
        internal const ushort Build = 5;
        // 0
        internal const ushort Revision = 0;
        // 562975723552768
        internal const ulong UInt64 = 562975723552768;
        // "2.6.5.0"
        internal const string DotQuadString = "2.6.5.0";
    }
}
