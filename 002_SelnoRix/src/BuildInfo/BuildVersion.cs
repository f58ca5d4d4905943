namespace SelnoRix.BuildInfo {
    /// <summary>
    /// Every member is a const, so C# copies these values into each assembly that reads them, and
    /// those assemblies must be rebuilt to see a change.
    /// </summary>
    public static class BuildVersion {
        public const string Short = "3.11";
        /// <summary>
        /// Joins ShortBuild, Committish and a trailing "master" segment with hyphens.
        /// </summary>
        public const string Build = "3.11.160-a2b346ea0-master";
        /// <summary>
        /// Short followed by PatchCount, so 3.11 with 160 patches gives 3.11.160.
        /// </summary>
        public const string ShortBuild = "3.11.160";
        public const int PatchCount = 160;
        public const string Committish = "a2b346ea0";
        public const string ReleaseType = "rc";
        public const string BuildType = "Patch Build";
        public const bool IsUnversioned = false;
        public const bool IsPatched = true;
        public const bool IsPrivate = false;
        public const bool IsPreRelease = false;
        public const int Major = 3;
        public const int Minor = 11;
        public const int Maintenaince = 0;
        public const int Bugfix = 0;
        public const int PatchesMajor = 0;
        public const int PatchesMinor = 0;
        public const int PatchesMaintenaince = 0;
        public const int PatchesBugfix = 0;
        /// <summary>
        /// Four-part form of Major, Minor, Maintenaince and Bugfix: 3, 11, 0, 0.
        /// </summary>
        public const string ProductVersion = "3.11.0.0";
        public const string TechnicalVersion = "3.11.0.0";
        public const string Timestamp = "2020-05-12 11:34:51 +0000 ";
    }
    public static class PluginApi {
        public const int Version = 0;
        /// <summary>
        /// Version 0 placed before Major, Minor and Maintenaince (3.11.0).
        /// </summary>
        public const string TechnicalVersion = "0.3.11.0";
    }
    public static class Product {
        public const string Name = "SelnoRix";
    }
}
