// Working replacement for the telemetry library's application ids.
namespace Telemetry
{
    public static class Config
    {
        public enum Ids
        {
            Central,
            Capture,
            JalnezoInstaller
        }

        public const Ids Central = Ids.Central;
        public const Ids Capture = Ids.Capture;
    }
}
