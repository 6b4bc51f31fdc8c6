namespace Microsoft.WindowsAppSDK
{
    #pragma warning disable CS1591 // no xml.

    // Microsoft.WindowsAppSDK.Release
    internal class Release
    {
        // 2
        internal const ushort Major = 2;
        // 6
        internal const ushort Minor = 6;
        // 5
        internal const ushort Patch = 5;
        // https://semver.org/spec/v2.0.0.html
        // 131078
        internal const uint MajorMinor = 131078;
        // "stable"
        internal const string Channel = "stable";
        // ""
        internal const string VersionTag = "";
        // ""
        internal const string VersionShortTag = "";
        // ""
        internal const string FormattedVersionTag = "";
        // ""
        internal const string FormattedVersionShortTag = "";
    }
}
