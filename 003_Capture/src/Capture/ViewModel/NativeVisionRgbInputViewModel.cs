using InputFramework.MultiUserControls.Utilities;

namespace Capture.ViewModel
{
    /// <summary>
    /// Input for one VisionRGB card input, identified by a zero-based InputNumber that raises a
    /// change notice when set.
    /// </summary>
    public class NativeVisionRgbInputViewModel : InputViewModelBase
    {
        private uint _inputNumber = 0;

        public NativeVisionRgbInputViewModel(uint input)
        {
            InputNumber = input;
        }

        public uint InputNumber
        {
            get { return _inputNumber; }
            set { _inputNumber = value; OnPropertyChanged(nameof(InputNumber)); }
        }

        /// <summary>
        /// Name is one-based, so InputNumber 0 is shown as "1".
        /// </summary>
        public override string Name => (InputNumber + 1).ToString();
        public override string Source => @"VisionRGB card";
    }
}
