/*
 * Holds the plugin interface version number and its dotted technical version.
 */
namespace Capture.BuildInfo
{
    public static class PluginApi
    {
        public const int Version = 0;
        public const string TechnicalVersion = "0.3.11.0";
    }
}
