// Stand-in for the pen device service's point event types: plain data.
namespace mil.PointDeviceServiceLib.Interface
{
    public enum PointEventType
    {
        Down,
        Drag,
        Up
    }

    /// <summary>A point event of one device, in screen coordinates when the sample was calibrated.</summary>
    public class PointEventArgs
    {
        public PointEventArgs(long deviceId, PointEventType eventType, double x, double y)
        {
            DeviceID = deviceId;
            EventType = eventType;
            X = x;
            Y = y;
        }

        public long DeviceID { get; }
        public PointEventType EventType { get; }
        public double X { get; }
        public double Y { get; }
    }
}
