// Stand-in for the input framework's device types. DeviceUID, PointEventType and ClipboardData are
// plain data; UserContext and WPFTouchPointDevice stand in for the input service (another program),
// which is not here: there is no current device and no pen-driven touch device.
using System;
using System.Windows.Input;

namespace InputFramework.DeviceDriver
{
    [Serializable]
    public struct DeviceUID
    {
        public int DeviceDriverID { get; set; }
        public long DeviceID { get; set; }
    }

    public enum PointEventType
    {
        Unknown,
        LeftDown,
        LeftUp,
        Drag,
        Move
    }
}

namespace InputFramework
{
    using InputFramework.DeviceDriver;

    public static class UserContext
    {
        public static DeviceUID CurrentDeviceUID { get; }
    }
}

namespace InputFramework.InputDataClasses
{
    using InputFramework.DeviceDriver;

    /// <summary>Clipboard payload ("application/x-mil-image") of a snapshot.</summary>
    [Serializable]
    public class ClipboardData
    {
        public DeviceUID Device { get; set; }
        public string Arg { get; set; }
        public byte[] Data { get; set; }
    }
}

namespace InputFramework.WPFDevices
{
    /// <summary>A WPF touch device fed by pens through the input service; none exists here.</summary>
    public abstract class WPFTouchPointDevice : TouchDevice
    {
        protected WPFTouchPointDevice(int deviceId)
            : base(deviceId)
        {
        }
    }
}
