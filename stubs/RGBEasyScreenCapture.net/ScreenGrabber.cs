// Plain stand-in for the Datapath VisionRGB capture card's SDK: no card is installed here,
// so asking for its inputs throws CaptureCardNotInstalledException.
using System;

namespace mil.RGBEasyScreenGrabber
{
    public static class ScreenGrabber
    {
        public static int NumberOfInputs => throw new CaptureCardNotInstalledException();
    }

    public class CaptureCardNotInstalledException : Exception
    {
        public CaptureCardNotInstalledException() : base("No VisionRGB capture card is installed.")
        {
        }
    }
}
