// Plain stand-ins for the pen device service's links to other programs and the network (named pipes,
// UDP, TUIO): they register with the manager and report nothing; no pipe or socket is opened.
using System.Net;
using mil.PointDeviceServiceLib;

namespace mil.PointDeviceServiceLib.Server
{
    public class NamedPipeProvider : PointDeviceProvider
    {
    }
}

namespace mil.PointDeviceServiceLib.EventInjection.Server
{
    public class NamedPipeServer : PointDeviceServer
    {
    }
}

namespace PointDeviceService.UDPProvider
{
    public class UDPPointDeviceProvider : PointDeviceProvider
    {
        public UDPPointDeviceProvider(int port, IPAddress host)
        {
        }
    }
}

namespace mil.PointDeviceServiceLib.Server.TUIOServer
{
    public class TUIOServer : PointDeviceServer
    {
        public TUIOServer(string host, int port)
        {
        }

        public ScreenGeometry ScreenBounds { get; set; }
    }

    public class ScreenGeometry
    {
        public ScreenGeometry(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
