/*
 * The options CoreGuiViewModel keeps in mouseDriverSettings.xml (XmlSerializer). A file without an
 * element gives the defaults below; with no file, or a broken one, the options keep the pen device
 * service's starting values, which these defaults repeat. The UDP receiver and the TUIO server
 * address this machine unless the file names other hosts.
 */
namespace Core.GUI
{
    public class MouseDriverSettings
    {
        public bool MouseEmulation { get; set; } = true;

        public bool RightMouseButton { get; set; } = true;

        public bool TangibleMenus { get; set; } = true;

        public bool CurveDialScrolling { get; set; }

        /// <summary>
        /// Right click tolerance in pixels.
        /// </summary>
        public double ThresholdSlider { get; set; } = 2;

        /// <summary>
        /// Right click hold time in milliseconds.
        /// </summary>
        public double TimeoutSlider { get; set; } = 1000;

        public bool UseTUIO { get; set; }

        public bool UseExtendedPatterns { get; set; } = true;

        public bool UseTouchEmulationExperimental { get; set; }

        public bool AllowMultiDeviceMouseEmulation { get; set; }

        public bool UseUDPReceiver { get; set; }

        public string UDPReceiverHost { get; set; } = "127.0.0.1";

        public int UDPReceiverPort { get; set; } = 3334;

        public string TUIOHost { get; set; } = "127.0.0.1";

        public int TUIOPort { get; set; } = 3333;
    }
}
