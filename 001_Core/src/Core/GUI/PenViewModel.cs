/*
 * Bindable per-pen state for the GUI: identity, battery, connection, screen and cursor positions,
 * right-mouse emulation flags and event rate. Setters ignore unchanged values and raise change
 * notifications. The status setters also rerun CheckNeedsFeedback, which raises ShowFeedback or
 * HideFeedback only when the computed need flips. Screen-position setters can clear the
 * right-mouse-pressed feedback once the pen drifts past the shared threshold from the held cursor
 * point. A static extension finds pens by id in any sequence.
 */
using System;
using System.Windows;

using InputFramework.MultiUserControls.Utilities;
using mil.PointDeviceServiceLib.Anoto;
using mil.PointDeviceServiceLib.Interface;


namespace Core.GUI {
    public class PenViewModel : BindableObject {
        private string _penSerial;
        private long _penId;
        private bool _lowBattery;
        private bool _isActive;
        private bool _isConnected;
        private double _screenPositionX;
        private double _screenPositionY;
        /// <summary>
        /// Cursor position follows the screen position, except while right mouse is pressed and
        /// emulation works; then it holds still (see UpdatePosition).
        /// </summary>
        private double _cursorPositionX;
        private double _cursorPositionY;
        private bool _cannotEmulateMouse;
        private bool _waitForRightMouse;
        private bool _rightMouseIsPressed;
        private bool _displayRightMousePressedFeedback;
        private bool _isDisabled;
        private double _eventsPerSecond;

        private bool _isFeedbackEnabled;
        /// <summary>
        /// Holds the last result of CheckNeedsFeedback, which is what the next check compares
        /// against. Setting it directly shifts that baseline without raising ShowFeedback or
        /// HideFeedback.
        /// </summary>
        public bool IsFeedbackEnabled
        {
            get
            {
                return _isFeedbackEnabled;
            }

            set
            {
                if (value.Equals(_isFeedbackEnabled))
                {
                    return;
                }

                _isFeedbackEnabled = value;
                OnPropertyChanged("IsFeedbackEnabled");


            }
        }

        public string PenSerial {
            get { return _penSerial; }
            set {
                if (Equals(_penSerial, value)) {
                    return;
                }

                _penSerial = value;
                OnPropertyChanged("PenSerial");
                // ShortPenSerial is derived from the serial, so its bindings are notified as well.
                OnPropertyChanged("ShortPenSerial");
            }
        }

        /// <summary>
        /// Returns the last six characters, so "ABC1234567" gives "234567"; shorter serials come
        /// back whole. Reading this before PenSerial is set throws, because the field starts null.
        /// </summary>
        public string ShortPenSerial {
            get {
                if (_penSerial.Length <= 6) {
                    return _penSerial;
                }
                else {
                    return _penSerial.Substring(_penSerial.Length - 6);
                }
            }
        }

        public long PenId {
            get { return _penId; }
            set {
                if (_penId.Equals(value)) {
                    return;
                }

                _penId = value;
                OnPropertyChanged("PenId");
            }
        }

        public bool LowBattery {
            get { return _lowBattery; }
            set {
                if (_lowBattery.Equals(value)) {
                    return;
                }

                _lowBattery = value;
                OnPropertyChanged("LowBattery");
                // Battery, activity, connection and the right-mouse and disabled flags all rerun
                // CheckNeedsFeedback after notifying.
                CheckNeedsFeedback();
            }
        }

        public bool IsActive {
            get { return _isActive; }
            set {
                if (_isActive.Equals(value)) {
                    return;
                }

                _isActive = value;
                OnPropertyChanged("IsActive");
                CheckNeedsFeedback();
            }
        }

        public bool IsConnected {
            get { return _isConnected; }
            set {
                if (value.Equals(_isConnected)) {
                    return;
                }

                _isConnected = value;
                OnPropertyChanged("IsConnected");
                CheckNeedsFeedback();
            }
        }

        public double ScreenPositionX {
            get { return _screenPositionX; }
            set {
                if (value.Equals(_screenPositionX)) {
                    return;
                }

                _screenPositionX = value;
                OnPropertyChanged("ScreenPositionX");
                // Each axis runs its own check. UpdatePosition sets X before Y, so the first check
                // sees the new X with the old Y.
                CalculateDisplayRightMouseFeedback();
            }
        }

        public double ScreenPositionY {
            get { return _screenPositionY; }
            set {
                if (value.Equals(_screenPositionY)) {
                    return;
                }

                _screenPositionY = value;
                OnPropertyChanged("ScreenPositionY");
                CalculateDisplayRightMouseFeedback();
            }
        }

        public double CursorPositionX {
            get { return _cursorPositionX; }
            set {
                if (value.Equals(_cursorPositionX)) {
                    return;
                }

                _cursorPositionX = value;
                OnPropertyChanged("CursorPositionX");
            }
        }

        public double CursorPositionY {
            get { return _cursorPositionY; }
            set {
                if (value.Equals(_cursorPositionY)) {
                    return;
                }

                _cursorPositionY = value;
                OnPropertyChanged("CursorPositionY");
            }
        }

        public bool CannotEmulateMouse {
            get { return _cannotEmulateMouse; }
            set {
                if (value.Equals(_cannotEmulateMouse)) {
                    return;
                }

                _cannotEmulateMouse = value;
                OnPropertyChanged("CannotEmulateMouse");
                CheckNeedsFeedback();
            }
        }

        public bool WaitForRightMouse {
            get { return _waitForRightMouse; }
            set {

                if (value.Equals(_waitForRightMouse)) {
                    return;
                }

                _waitForRightMouse = value;
                OnPropertyChanged("WaitForRightMouse");
                CheckNeedsFeedback();

            }
        }

        public bool RightMouseIsPressed {
            get { return _rightMouseIsPressed; }
            set {
                if (value.Equals(_rightMouseIsPressed)) {
                    return;
                }

                _rightMouseIsPressed = value;
                OnPropertyChanged("RightMouseIsPressed");
                CheckNeedsFeedback();

            }
        }

        public bool DisplayRightMousePressedFeedback {
            get { return _displayRightMousePressedFeedback; }
            set {
                if (value.Equals(_displayRightMousePressedFeedback)) {
                    return;
                }

                _displayRightMousePressedFeedback = value;
                OnPropertyChanged("DisplayRightMousePressedFeedback");
                // When CalculateDisplayRightMouseFeedback clears this flag, the feedback check
                // reruns and can hide the feedback.
                CheckNeedsFeedback();
                 
            }
        }

        public bool IsDisabled {
            get { return _isDisabled; }
            set {
                if (value.Equals(_isDisabled)) {
                    return;
                }

                _isDisabled = value;
                OnPropertyChanged("IsDisabled");
                CheckNeedsFeedback();
            }
        }

        /// <summary>
        /// Read from the shared view model each time, so a changed threshold applies at the next
        /// position update.
        /// </summary>
        private double RightMouseTolerance {
            get { return CoreGuiViewModel.Instance.RightMouseThreshold; }
        }

        public double EventsPerSecond {
            get { return _eventsPerSecond; }
            set {
                if (value.Equals(_eventsPerSecond)) {
                    return;
                }

                // IsLowEventRate is derived, so it is notified only when the rate crosses
                // PenStatistics.LowDataRateThreshold. With a threshold of 10, going from 12 to 8
                // notifies, but 8 to 5 does not.
                bool wasLowFrequency = IsLowEventRate;
                _eventsPerSecond = value;
                OnPropertyChanged("EventsPerSecond");
                if (wasLowFrequency != IsLowEventRate) {
                    OnPropertyChanged("IsLowEventRate");
                }

            }
        }

        public bool IsLowEventRate {
            get { return EventsPerSecond < PenStatistics.LowDataRateThreshold; }
        }

        private void CheckNeedsFeedback()
        {
            // An active pen needs feedback if any warning flag is set, and a disconnected pen
            // always does. An inactive, connected pen with a low battery gives false; any
            // disconnected pen gives true. RightMouseIsPressed and IsDisabled trigger this check
            // but are not part of the condition.
            bool isFeedbackEnabled = (DisplayRightMousePressedFeedback || WaitForRightMouse || LowBattery || CannotEmulateMouse) && IsActive;

            isFeedbackEnabled |= !IsConnected;

            // The events fire before the stored flag is updated, so handlers still read the old
            // IsFeedbackEnabled value.
            if (isFeedbackEnabled != IsFeedbackEnabled)
            {
                if (isFeedbackEnabled)
                {
                    ShowFeedback?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    HideFeedback?.Invoke(this, EventArgs.Empty);
                }
            }

            IsFeedbackEnabled = isFeedbackEnabled;
        }

        public event EventHandler ShowFeedback;
        public event EventHandler HideFeedback;

        /// <summary>
        /// The screen point moves first. The cursor follows only if right mouse is not pressed or
        /// emulation is impossible, otherwise it keeps its last position for the drift test.
        /// </summary>
        internal void UpdatePosition(Point pointOnScreen)
        {
                ScreenPositionX = pointOnScreen.X;
                ScreenPositionY = pointOnScreen.Y;

            if (!RightMouseIsPressed || CannotEmulateMouse)
            {
                CursorPositionX = ScreenPositionX;
                CursorPositionY = ScreenPositionY;
            }
        }

        private void CalculateDisplayRightMouseFeedback() {
            if (DisplayRightMousePressedFeedback) {
                var pointOnScreen = new Point(ScreenPositionX, ScreenPositionY);
                var cursorPoint = new Point(CursorPositionX, CursorPositionY);
                // Comparing squared lengths avoids a square root. With a tolerance of 5, a drift
                // of (3,4) gives exactly 25 and keeps the feedback, while (4,4) gives 32 and
                // clears it.
                if ((pointOnScreen - cursorPoint).LengthSquared > RightMouseTolerance * RightMouseTolerance) {
                    DisplayRightMousePressedFeedback = false;
                }
            }
        }
    }
    public static class PenViewModelExtension {
        /// <summary>
        /// Linear search that returns the first pen whose PenId matches, or null if none does or
        /// the sequence is empty.
        /// </summary>
        public static PenViewModel Find(this System.Collections.Generic.IEnumerable<PenViewModel> list, long penId) {
            foreach (PenViewModel penViewModel in list) {
                if (penViewModel.PenId == penId)
                    return penViewModel;
            }
            return null;
        }
        public static PenViewModel Find(this System.Collections.Generic.IEnumerable<PenViewModel> list, PointEventArgs pointEvent) {
            // Point events are matched on their DeviceID and tracking events on their PenId.
            return Find(list, pointEvent.DeviceID);
        }
        public static PenViewModel Find(this System.Collections.Generic.IEnumerable<PenViewModel> list, TrackingEventArgs trackingEvent) {
            return Find(list, trackingEvent.PenId);
        }
    }
}
