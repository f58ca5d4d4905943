// Plain stand-in for the DirectShow capture devices and their live preview: the devices are the lines
// of the text file named by the environment variable BASICCAPTURE_DEVICES ("video: NAME" or "audio: NAME");
// without it there are no devices. The preview shows the video device's name; a snapshot is that picture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DirectShowLib;

namespace BasicCapture
{
    public class BasicCaptureControl : UserControl
    {
        private DsDevice _videoDevice;

        public static IEnumerable<DsDevice> FilteredVideoDevices => Devices("video:");

        public static IEnumerable<DsDevice> FilteredAudioDevices => Devices("audio:");

        public DsDevice VideoDevice
        {
            get => _videoDevice;
            set
            {
                _videoDevice = value;
                Content = value?.Name;
            }
        }

        public DsDevice AudioDevice { get; set; }

        public bool ShowUserInterface { get; set; }

        public BitmapSource TakeSnapshot()
        {
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)ActualWidth), Math.Max(1, (int)ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }

        private static IEnumerable<DsDevice> Devices(string kind)
        {
            var file = Environment.GetEnvironmentVariable("BASICCAPTURE_DEVICES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return Enumerable.Empty<DsDevice>();
            }

            return File.ReadAllLines(file)
                .Where(line => line.StartsWith(kind, StringComparison.OrdinalIgnoreCase))
                .Select(line => new DsDevice(line.Substring(kind.Length).Trim()))
                .ToList();
        }
    }
}
