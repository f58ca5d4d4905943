/*
 * Configuration section with a single "fps" setting. It defaults to 25, and the configuration
 * system checks that it lies between 1 and 1024.
 */
using System.Configuration;

namespace Capture.Utilities.Config
{
    public class CaptureConfig : ConfigurationSection
    {

        [ConfigurationProperty("fps", DefaultValue = 25, IsRequired = false)]
        [IntegerValidator(MinValue = 1, MaxValue = 1024)]
        public int FPS
        {
            get { return (int)this["fps"]; }
            set { this["fps"] = value; }
        }
    }
}
