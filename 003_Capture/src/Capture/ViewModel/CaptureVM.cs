/*
 * Lazily created view model that lists the capture inputs. On first access it adds VisionRGB
 * inputs when the UseVisionRgbSdk setting is on, then one input per DirectShow video device, each
 * paired with the audio device whose name matches best. An exception that escapes enumeration
 * clears the list and sets CaptureCardFound to false. NextInput and PreviousInput step from
 * CurrentInput through Inputs without wrapping around. Dispose disposes every input that
 * implements IDisposable.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using BasicCapture;
using DirectShowLib;
using InputFramework.MultiUserControls.Utilities;
using mil.RGBEasyScreenGrabber;

namespace Capture.ViewModel
{
    public class CaptureVM : BindableObject, IDisposable
    {
        private static CaptureVM _instance = null;
        private readonly ObservableCollection<InputViewModelBase> _inputs = new ObservableCollection<InputViewModelBase>();
        private bool _captureCardFound = false;
        private InputViewModelBase _currentInput = null;

        private CaptureVM()
        {
            try
            {
                InitializeInputs();
                // True even when no inputs were found, because only an escaping exception sets
                // this to false.
                CaptureCardFound = true;
            }
            catch (Exception e)
            {
                Trace.TraceError($@"Initializing the inputs failed: {e}");
                ClearInputs();
                CaptureCardFound = false;
            }
        }

        public static CaptureVM Instance
        {
            get
            {
                return _instance ?? (_instance = new CaptureVM());
            }
        }

        public ObservableCollection<InputViewModelBase> Inputs => _inputs;

        public InputViewModelBase CurrentInput
        {
            get { return _currentInput; }
            set
            {
                _currentInput = value; 
                OnPropertyChanged(nameof(CurrentInput));
            }
        }

        public int NumberOfInputs { get; private set; }
        /// <summary>
        /// NumberOfInputs is set only at the end of a successful enumeration, so after a failure it
        /// stays 0 and overview mode is off.
        /// </summary>
        public bool IsOverviewModeAvailable => NumberOfInputs > 1;

        public bool CaptureCardFound
        {
            get { return _captureCardFound; }
            set { _captureCardFound = value; OnPropertyChanged(nameof(CaptureCardFound)); }
        }

        public void Dispose()
        {
            ClearInputs();
        }

        public InputViewModelBase NextInput()
        {
            // With inputs [A, B, C], current B gives index 2 and returns C, and current C gives 3,
            // which returns null. A current input that is not in the list gives IndexOf -1, so the
            // first input is returned.
            if (_currentInput == null) return null;

            //default case, just a normal next in a list [1, 2, 3]
            var currentIndex = _inputs.IndexOf(CurrentInput) + 1;

            if (currentIndex >= _inputs.Count) return null;

            return _inputs[currentIndex];
        }

        public InputViewModelBase PreviousInput()
        {
            if (_currentInput == null) return null;

            //default case, just a normal previous in a list [1, 2, 3]
            var currentIndex = _inputs.IndexOf(CurrentInput) - 1;

            // With inputs [A, B, C], current B returns A and current A returns null. A current
            // input that is not in the list gives -2, which returns null.
            if (currentIndex < 0) return null;

            return _inputs[currentIndex];
        }

        private void ClearInputs()
        {
            foreach (var input in _inputs)
            {
                // Only inputs that implement IDisposable are disposed, and the list is emptied
                // afterwards.
                if (input is IDisposable d)
                {
                    d.Dispose();
                }
            }

            _inputs.Clear();
        }

        private void InitializeInputs()
        {
            ClearInputs();

            try
            {
                // Only CaptureCardNotInstalledException is caught here. Any other VisionRGB
                // exception escapes to the constructor and marks the card as not found.
                if (Properties.Settings.Default.UseVisionRgbSdk)
                {
                    for (var i = 0; i < ScreenGrabber.NumberOfInputs; i++)
                    {
                        // Number is the one-based list position, so DirectShow inputs continue
                        // numbering after the VisionRGB ones. The constructor argument is
                        // zero-based.
                        _inputs.Add(new NativeVisionRgbInputViewModel((uint) i)
                        {
                            Number = _inputs.Count + 1,
                        });
                    }
                }
            }
            catch (CaptureCardNotInstalledException)
            {
                Trace.TraceWarning(@"NativeVisionRgb card not installed");
            }

            foreach (var videoDevice in BasicCaptureControl.FilteredVideoDevices)
            {
                //try to find audio device
                DsDevice audioDevice = BasicCaptureControl.FilteredAudioDevices.FirstOrDefault();

                // With no filtered audio devices, each video device is added without audio.
                if (audioDevice != null)
                {
                    var longestStringSearch = videoDevice.Name.LongestCommonSubstring(audioDevice.Name);
                    
                    // The first device is compared again, which changes nothing because a tie with
                    // itself has equal token counts.
                    foreach (var item in BasicCaptureControl.FilteredAudioDevices)
                    {
                        var longestCommonSubstring = videoDevice.Name.LongestCommonSubstring(item.Name);
                        if (longestCommonSubstring.Length > longestStringSearch.Length)
                        {
                            longestStringSearch = longestCommonSubstring;
                            audioDevice = item;
                        }
                        else if (longestCommonSubstring.Length == longestStringSearch.Length)
                        {
                            // Tie-break: splitting on "HDMI" gives one more piece than the number
                            // of occurrences. For example, "HDMI Audio" splits into 2 pieces and
                            // "Line In" into 1, so "HDMI Audio" wins an equal-length match.
                            var tokensAudioDevice = audioDevice.Name.Split(new[] { @"HDMI" }, StringSplitOptions.None).Length;
                            var tokensItem = item.Name.Split(new[] { @"HDMI" }, StringSplitOptions.None).Length;

                            if (tokensItem > tokensAudioDevice)
                            {
                                longestStringSearch = longestCommonSubstring;
                                audioDevice = item;
                            }
                        }
                    }

                    // A best common substring under 5 characters is treated as no match. For
                    // example, a shared "USB " of 4 characters leaves the video device without
                    // audio.
                    if (longestStringSearch.Length < 5)
                    {
                        audioDevice = null;
                    }
                }

                Trace.TraceInformation($@"Matching video device {videoDevice.Name} and audio device {audioDevice?.Name ?? "none"} and adding them to capture");

                try
                {
                    // The formats are only traced. An exception from listing them or from creating
                    // the input skips only this device.
                    foreach (var format in DsGraph.GetSupportedVideoFormats(videoDevice))
                    {
                        Trace.TraceInformation($@"{videoDevice.Name} supports {format}");
                    }
                    
                    _inputs.Add(new DirectShowInputViewModel(videoDevice, audioDevice)
                    {
                        Number = _inputs.Count + 1,
                    });
                }
                catch (Exception e)
                {
                    Trace.TraceError($@"Skipping adding device {videoDevice.Name} due to error {e}");
                }
            }

            NumberOfInputs = _inputs.Count;
        }
    }
}
