using InputFramework.MultiUserControls.Utilities;

namespace Capture.ViewModel
{
    /// <summary>
    /// Input for a DirectShow video device with an optional paired audio device. Name is the video
    /// device's name and Source is always "DirectShow".
    /// </summary>
    public class DirectShowInputViewModel : InputViewModelBase
    {
        private readonly DirectShowLib.DsDevice _dsVideoDevice;
        private readonly DirectShowLib.DsDevice _dsAudioDevice;

        public DirectShowInputViewModel(DirectShowLib.DsDevice dsVideoDevice, DirectShowLib.DsDevice dsAudioDevice)
        {
            _dsVideoDevice = dsVideoDevice;
            // The audio device is null when CaptureVM found no audio name match of at least five
            // characters.
            _dsAudioDevice = dsAudioDevice;
        }

        public override string Name => _dsVideoDevice.Name;
        public override string Source => @"DirectShow";
        public DirectShowLib.DsDevice DirectShowVideoDevice => _dsVideoDevice;
        public DirectShowLib.DsDevice DirectShowAudioDevice => _dsAudioDevice;
    }
}
