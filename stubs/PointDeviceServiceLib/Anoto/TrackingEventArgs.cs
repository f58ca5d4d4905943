// Stand-in for the pen device service's Anoto pen sample and pen event delegates: plain data.
using System;
using mil.PointDeviceServiceLib.Server.Anoto;

namespace mil.PointDeviceServiceLib.Anoto
{
    public delegate void ConnectEvent(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, string productName, ushort pid);
    public delegate void DisconnectEvent(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time);
    public delegate void PenRawEventDown(IAnotoPointDeviceProvider source, TrackingEventArgs args);
    public delegate void PenRawEventUp(IAnotoPointDeviceProvider source, TrackingEventArgs args);
    public delegate void PenRawEventDrag(IAnotoPointDeviceProvider source, TrackingEventArgs args);
    public delegate void PenActionAreaEvent(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, byte penDownSeqNbr, byte areaType, ushort areaValue);
    public delegate void LowBatteryEvent(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, bool critical);
    public delegate void PenDecodingFailedEvent(IAnotoPointDeviceProvider source, long penId, string penSerial, string penType, ulong time, string decodingStatusType);

    /// <summary>A pen sample: raw page coordinates, and the screen point when it lies in a calibrated area.</summary>
    public class TrackingEventArgs : EventArgs
    {
        public enum EventTypes
        {
            Unknown,
            Up,
            Down,
            Drag,
            Move
        }

        public TrackingEventArgs(long penId, EventTypes type, double x, double y, double force, string page, ulong time, CalibratedPoint calibratedPoint)
        {
            PenId = penId;
            Type = type;
            X = x;
            Y = y;
            Force = force;
            Page = page;
            Time = time;
            CalibratedPoint = calibratedPoint;
        }

        public long PenId { get; }
        public EventTypes Type { get; }
        public double X { get; }
        public double Y { get; }
        public double Force { get; }
        public string Page { get; }
        public ulong Time { get; }
        public CalibratedPoint CalibratedPoint { get; }
        public bool IsInCalibratedArea => CalibratedPoint != null;
    }

    public class CalibratedPoint
    {
        public CalibratedPoint(System.Windows.Point point)
        {
            Point = point;
        }

        public System.Windows.Point Point { get; }
        public double X => Point.X;
        public double Y => Point.Y;
    }
}
