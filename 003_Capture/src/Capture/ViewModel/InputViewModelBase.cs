using InputFramework.MultiUserControls.Utilities;

namespace Capture.ViewModel
{
    /// <summary>
    /// Common base for capture inputs, where subclasses supply Name and Source. Pixel height and
    /// width raise a change notice on every set, even when the value is unchanged. Number raises no
    /// notice, and CaptureVM sets it to the input's one-based list position.
    /// </summary>
    public abstract class InputViewModelBase : BindableObject
    {
        private uint _pixelHeight = 0;
        private uint _pixelWidth = 0;

        public abstract string Name { get; }
        public abstract string Source { get; }

        public uint PixelHeight
        {
            get { return _pixelHeight; }
            set { _pixelHeight = value; OnPropertyChanged(nameof(PixelHeight)); }
        }

        public uint PixelWidth
        {
            get { return _pixelWidth; }
            set { _pixelWidth = value; OnPropertyChanged(nameof(PixelWidth)); }
        }

        public int Number { get; set; }
    }
}
