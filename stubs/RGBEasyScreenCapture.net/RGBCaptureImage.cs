// Plain stand-in for the VisionRGB card's live preview of one input: with no card there is no picture.
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace mil.RGBEasyScreenGrabber.WPF
{
    public class RGBCaptureImage : FrameworkElement, IDisposable
    {
        public RGBCaptureImage()
        {
        }

        public RGBCaptureImage(uint input)
        {
        }

        public BitmapSource TakeSnapshot() => null;

        public void Dispose()
        {
        }
    }
}
