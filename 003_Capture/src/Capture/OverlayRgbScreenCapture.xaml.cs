/*
 * Shows live video from a capture input inside a placeholder and lets a touch drag select a region
 * of a frozen frame, which is then copied to the clipboard as an image and as a custom data
 * format. State is shared through the CaptureVM singleton: at construction the number of its
 * Inputs decides whether the control starts in the overview picker, directly on the single input,
 * or in None, and its CurrentInput decides which live view is built. Touch down freezes a snapshot
 * into uxScreenshotVisualization and starts a selection, touch move updates it and touch up ends
 * it. uxScreenshotVisualization_SelectionEnded crops and copies the frame, and
 * uxScreenshotVisualization_SelectionCompletedEvent hides the overlay again. Picking an input in
 * the overview plays a zoom animation, switches to capture and copies a full snapshot; two helper
 * classes host a bare Visual in the element tree and drive a VisualTarget through a
 * PresentationSource.
 */
using BasicCapture;
using Capture.ViewModel;
using InputFramework;
using InputFramework.DeviceDriver;
using InputFramework.InputDataClasses;
using InputFramework.MultiUserControls.Utilities;
using InputFramework.WPFDevices;
using mil.RGBEasyScreenGrabber.WPF;
using ScreenshotLib;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Capture
{
    /// <summary>
    /// Interaction logic for OverlayRgbScreenCapture.xaml
    /// </summary>
    public partial class OverlayRgbScreenCapture : UserControl, IDisposable
    {
        /// <summary>
        /// Heights smaller than this count as zero, so StartGotoOverviewAnimation never divides by
        /// a zero height.
        /// </summary>
        private const double Tolerance = 1e-8;

        /// <summary>
        /// Overview shows the input picker, Capture shows one input's live view, and None is the
        /// start value and the result when there are no inputs; the touch handlers start and run
        /// selections only in Capture or None.
        /// </summary>
        public enum Modes
        {
            Overview,
            Capture,
            None,
        }

        #region Dependency Properties and Events

        /// <summary>
        /// Raised on every DisplayMode assignment, even when the assigned value equals the current
        /// one.
        /// </summary>
        public event EventHandler InputSourceChanged;


        #endregion Dependency Properties and Events



        /// <summary>
        /// The one live view hosted in uxCapturePlaceHolder; change it only through
        /// CaptureImageView so the placeholder's children stay in step with it.
        /// </summary>
        private UIElement _captureImageView;

        public OverlayRgbScreenCapture()
        {
            InitializeComponent();

            // The touch handlers are attached before the capture card check, so they stay active
            // even when the constructor returns early and SelectionInputs is left null.
            uxCaptureViewRoot.TouchDown += OnCaptureTouchDown;
            uxCaptureViewRoot.TouchMove += OnCaptureTouchMove;
            uxCaptureViewRoot.TouchUp += OnCaptureTouchUp;

            Loaded += OnOverlayRgbScreenCaptureLoaded;
            DataContext = CaptureVM.Instance;

            if (!CaptureVM.Instance.CaptureCardFound)
            {
                // Do nothing with UI
                return;
            }
            // This must exist before any DisplayMode assignment below, because the Overview branch
            // of the setter adds to it.
            SelectionInputs = new ObservableCollection<InputViewModelBase>();

            // With one input, that input becomes current and its view is built at once; with
            // three, all three appear in the picker; with zero, the field is already None, so the
            // setter only raises InputSourceChanged.
            switch (CaptureVM.Instance.Inputs.Count)
            {
                case 0:
                    DisplayMode = Modes.None;
                    break;
                case 1:
                    // ShowCaptureScreen sets CurrentInput again and itself switches to Capture, so
                    // the assignment that follows changes nothing but raises InputSourceChanged a
                    // second time.
                    CaptureVM.Instance.CurrentInput = CaptureVM.Instance.Inputs[0];
                    ShowCaptureScreen(CaptureVM.Instance.CurrentInput);
                    DisplayMode = Modes.Capture;
                    break;
                default:
                    DisplayMode = Modes.Overview;
                    break;
            }

            // The list is bound after the switch; it is the same collection object, so any inputs
            // added while entering Overview still show.
            uxCaptureSelectionItems.ItemsSource = SelectionInputs;
        }

        /// <summary>
        /// The inputs listed in the overview picker: filled on entering Overview and emptied on
        /// entering Capture.
        /// </summary>
        public ObservableCollection<InputViewModelBase> SelectionInputs { get; set; }

        private Modes _displayMode = Modes.None;
        public Modes DisplayMode
        {
            get { return _displayMode; }
            // The mode-specific work runs only on a real change. Entering Overview appends every
            // input without clearing first. It plays the zoom-out animation before removing the
            // live view, so the animation's bitmap still contains the video. Entering None only
            // stores the value.
            set
            {
                if (_displayMode != value)
                {
                    _displayMode = value;
                    switch (value)
                    {
                        case Modes.Overview:
                            foreach (InputViewModelBase input in CaptureVM.Instance.Inputs)
                            {
                                SelectionInputs.Add(input);
                            }
                            StartGotoOverviewAnimation(uxCapturePlaceHolder);
                            CaptureImageView = null;
                            break;
                        case Modes.Capture:
                            SelectionInputs.Clear();
                            break;
                    }
                }

                RaiseInputSourceChanged();
            }
        }

        /// <summary>
        /// Builds the live view for CurrentInput: an RGBCaptureImage for a card input number, or a
        /// BasicCaptureControl over the DirectShow devices with its own UI hidden. For any other
        /// type, or a null input, the previous view stays in place.
        /// </summary>
        private void OnActivateInputChanged()
        {
            NativeVisionRgbInputViewModel camInput = CaptureVM.Instance.CurrentInput as NativeVisionRgbInputViewModel;
            if (camInput != null)
            {
                var item = new RGBCaptureImage(camInput.InputNumber);
                // Once the view is unloaded, for example after CaptureImageView replaces it and it
                // leaves the tree, its handler disposes it.
                item.Unloaded += OnRgbCaptureImageUnloaded;
                CaptureImageView = item;
            }
            else
            { 
                DirectShowInputViewModel dsInput = CaptureVM.Instance.CurrentInput as DirectShowInputViewModel;
                if (dsInput != null)
                {
                    var item = new BasicCaptureControl()
                        {
                            VideoDevice = dsInput.DirectShowVideoDevice,
                            AudioDevice = dsInput.DirectShowAudioDevice,
                            ShowUserInterface = false,
                        };
                    CaptureImageView = item;
                }
            }
        }

        #region Drag

        /// <summary>
        /// Derived from the overlay's visibility. StartSelection makes it visible and the completed
        /// handler collapses it, so DragSelection and EndSelection are ignored outside that window.
        /// </summary>
        private bool IsSelecting
        {
            get { return uxScreenshotVisualization.Visibility == Visibility.Visible; }
        }

        #endregion

        private UIElement CaptureImageView
        {
            get
            {
                return _captureImageView;
            }
            // The old element is removed before the new one is added, so this property never
            // leaves more than one view in the placeholder; assigning null only removes the
            // current view.
            set
            {
                if (_captureImageView != null)
                {
                    uxCapturePlaceHolder.Children.Remove(_captureImageView);
                }

                _captureImageView = value;

                if (_captureImageView != null)
                {
                    uxCapturePlaceHolder.Children.Add(_captureImageView);
                }
            }
        }
        /// <summary>
        /// Simulates a drag from the top-left corner to the placeholder's far corner, so the whole
        /// view is selected and the copy follows the normal selection-ended path.
        /// </summary>
        public void CopyFullscreenSnapshot(DeviceUID id)
        {
            if (CaptureVM.Instance.CurrentInput != null)
            {
                StartSelection(new Point(0, 0));
                DragSelection(new Point(uxCapturePlaceHolder.ActualWidth, uxCapturePlaceHolder.ActualHeight));
                EndSelection(new Point(uxCapturePlaceHolder.ActualWidth, uxCapturePlaceHolder.ActualHeight));
            }            
        }

        /// <summary>
        /// Returns whether Overview is available; when the control is already in Overview, the
        /// setter changes nothing but the method still returns true.
        /// </summary>
        public bool GotoOverviewMode()
        {
            if (CaptureVM.Instance.IsOverviewModeAvailable)
            {
                DisplayMode = Modes.Overview;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Order matters: CurrentInput must be set before OnActivateInputChanged reads it, and the
        /// mode is set last, so InputSourceChanged listeners see the new view.
        /// </summary>
        private void ShowCaptureScreen(InputViewModelBase input)
        {
            CaptureVM.Instance.CurrentInput = input;
            OnActivateInputChanged();
            DisplayMode = Modes.Capture;
        }

        public void ShowPrevCaptureScreen()
        {
            if (CanShowPrevCaptureScreen())
            {
                // PreviousInput is called once in CanShowPrevCaptureScreen and again here to get
                // the input to show.
                ShowCaptureScreen(CaptureVM.Instance.PreviousInput());
            }
        }

        public bool CanShowPrevCaptureScreen()
        {
            // Navigation is allowed only in Capture mode, and only while the view model reports a
            // neighbouring input.
            return DisplayMode == Modes.Capture && CaptureVM.Instance.PreviousInput() != null;
        }

        public void ShowNextCaptureScreen()
        {
            if (CanShowNextCaptureScreen())
            {
                // NextInput is evaluated in CanShowNextCaptureScreen and again here, the same way
                // as the previous-input path.
                ShowCaptureScreen(CaptureVM.Instance.NextInput());
            }
        }

        public bool CanShowNextCaptureScreen()
        {
            return DisplayMode == Modes.Capture && CaptureVM.Instance.NextInput() != null;
        }



        #region IDispose

        /// <summary>
        /// Implements IDisposible
        /// </summary>
        public void Dispose()
        {
            // Disposes the shared CaptureVM singleton, so this affects everything that uses
            // CaptureVM.Instance, not only this control.
            CaptureVM.Instance.Dispose();
        }

        #endregion

        #region Event Handlers

        private void OnCaptureTouchDown(object sender, TouchEventArgs e)
        {
            // Only WPFTouchPointDevice touches are handled. Capturing the touch to the sender
            // keeps move and up events arriving after the finger leaves the element.
            if (!(e.TouchDevice is WPFTouchPointDevice))
                return;

            e.TouchDevice.Capture((IInputElement)sender);
            // Positions are taken relative to uxCapturePlaceHolder, the space in which the
            // selection is drawn; the start point is not clamped.
            Point pos = e.GetTouchPoint(uxCapturePlaceHolder).Position;

            if (DisplayMode == Modes.Capture || DisplayMode == Modes.None)
                StartSelection(pos);
        }
        private void OnCaptureTouchMove(object sender, TouchEventArgs e)
        {
            if (!(e.TouchDevice is WPFTouchPointDevice))
                return;

            // An uncaptured touch did not start here, or has already ended, so it is ignored.
            if (e.TouchDevice.Captured == null)
                return;

            Point pos = e.GetTouchPoint(uxCapturePlaceHolder).Position;
            Rect rect = VisualTreeHelper.GetDescendantBounds(uxCapturePlaceHolder);
            // Keeps the drag inside the drawn content. With bounds 0..640 by 0..480, a touch at
            // (700, -20) becomes (640, 0).
            Clamp(rect, ref pos);

            if (DisplayMode == Modes.Capture || DisplayMode == Modes.None)
                DragSelection(pos);
        }

        private void OnCaptureTouchUp(object sender, TouchEventArgs e)
        {
            if (!(e.TouchDevice is WPFTouchPointDevice))
                return;

            if (e.TouchDevice.Captured == null)
                return;

            // Capture is released before the selection ends, so the next touch down starts fresh.
            e.TouchDevice.Capture(null);
            Point pos = e.GetTouchPoint(uxCapturePlaceHolder).Position;
            Rect rect = VisualTreeHelper.GetDescendantBounds(uxCapturePlaceHolder);
            Clamp(rect, ref pos);


            if (DisplayMode == Modes.Capture || DisplayMode == Modes.None)
                EndSelection(pos);
        }

        /// <summary>
        /// Each axis is raised to the lower edge first and then lowered to the upper edge.
        /// </summary>
        private void Clamp(Rect rect, ref Point point)
        {
            point.X = Math.Max(rect.Left, point.X);
            point.Y = Math.Max(rect.Top, point.Y);
            point.X = Math.Min(rect.Right, point.X);
            point.Y = Math.Min(rect.Bottom, point.Y);
        }

        private void OnCaptureSelectionItemsTouchUp(object sender, RoutedEventArgs args)
        {
            // Walks up from the touched element to the nearest Button and uses its DataContext as
            // the chosen input.
            Button button = VisualHelper.GetFirstParentOfType((DependencyObject)args.OriginalSource, typeof(Button)) as Button;

            if (button != null)
            {
                InputViewModelBase inputViewModel = button.DataContext as InputViewModelBase;
                if (inputViewModel != null)
                {
                    // The animation renders the button before ShowCaptureScreen empties
                    // SelectionInputs, which removes the picker buttons.
                    StartSelectScreenAnimation(button);
                    ShowCaptureScreen(inputViewModel);
                }
            }

            // This runs even when no button was hit; CopyFullscreenSnapshot does nothing unless an
            // input is current.
            Dispatcher.Invoke(delegate { CopyFullscreenSnapshot(UserContext.CurrentDeviceUID); });
        }

        private void OnOverlayRgbScreenCaptureLoaded(object sender, RoutedEventArgs e)
        {
            // Pins the layout root to the size at load time; later resizes do not update it.
            uxLayoutRoot.Width = ActualWidth;
            uxLayoutRoot.Height = ActualHeight;
        }

        private void OnRgbCaptureImageUnloaded(object sender, RoutedEventArgs e)
        {
            RGBCaptureImage item = sender as RGBCaptureImage;
            if (item != null)
            {
                item.Dispose();
            }
        }

        #endregion Event Handlers





        #region Auxiliary

        private void RaiseInputSourceChanged()
        {
            var handler = InputSourceChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion Auxiliary




        #region Selection

        /// <summary>
        /// Starts a selection.
        /// </summary>
        /// <param name="p">The starting point of the selection.</param>
        private void StartSelection(Point p)
        {
            // Making the overlay visible first turns IsSelecting on. If no snapshot is available,
            // ScreenshotSource keeps its current value and the selection still starts.
            uxScreenshotVisualization.Visibility = Visibility.Visible;
            BitmapSource snapshot = MakeSnapshot();
            if (snapshot != null)
            {
                uxScreenshotVisualization.ScreenshotSource = snapshot;
            }
            uxScreenshotVisualization.StartSelection(p);
        }

        private void DragSelection(Point p)
        {
            if (IsSelecting)
            {
                uxScreenshotVisualization.UpdateSelection(p);
            }
        }

        private void EndSelection(Point p)
        {
            if (IsSelecting)
            {
                uxScreenshotVisualization.EndSelection(p);
            }
        }

        private void uxScreenshotVisualization_SelectionEnded(object sender, RoutedEventArgs e)
        {
            // Copies from the frozen frame, using the selection already converted to pixels, and
            // tags the copy with the current device.
            CopyScreenShot(uxScreenshotVisualization.ScreenshotSource, uxScreenshotVisualization.SelectionRectInPixels, UserContext.CurrentDeviceUID);
        }

        private void uxScreenshotVisualization_SelectionCompletedEvent(Rect selection, Point startSelectionPoint, Point endSelectionPoint)
        {
            // Hides the overlay and drops the frozen frame, which ends IsSelecting.
            uxScreenshotVisualization.Visibility = Visibility.Collapsed;
            uxScreenshotVisualization.ScreenshotSource = null;
        }
        #endregion Selection





        #region Image Manipulation


        private void CopyScreenShot(BitmapSource snapshot, Int32Rect selectionRectangle, DeviceUID device)
        {
            // A zero width or height means the whole frame. This is decided before any clamping,
            // so such a copy is tagged "Fullscreen" and is not cropped.
            bool isFullscreen = selectionRectangle.Width == 0 || selectionRectangle.Height == 0;

            if (snapshot == null)
                return;

            if (snapshot.PixelHeight < 1 || snapshot.PixelWidth < 1)
                return;

            DataObject dataObject = new DataObject();

            ClipboardData data = new ClipboardData { Device = device };

            BitmapSource copySnapshot = snapshot;
            if (!isFullscreen)
            {
                // The origin is clamped into the bitmap and the size is then trimmed to fit. For a
                // 640x480 frame with X=-10, W=700, X becomes 0 and W becomes 640. With X=630 and
                // W=20, W becomes 10. Because X is at most PixelWidth-1, the Max with 1 keeps the
                // size positive.
                selectionRectangle.X = Math.Max(selectionRectangle.X, 0);
                selectionRectangle.X = Math.Min(selectionRectangle.X, snapshot.PixelWidth - 1);

                selectionRectangle.Y = Math.Max(selectionRectangle.Y, 0);
                selectionRectangle.Y = Math.Min(selectionRectangle.Y, snapshot.PixelHeight - 1);

                if (selectionRectangle.X + selectionRectangle.Width > snapshot.PixelWidth)
                {
                    selectionRectangle.Width = Math.Max(snapshot.PixelWidth - selectionRectangle.X, 1);
                }

                if (selectionRectangle.Y + selectionRectangle.Height > snapshot.PixelHeight)
                {
                    selectionRectangle.Height = Math.Max(snapshot.PixelHeight - selectionRectangle.Y, 1);
                }

                // The bitmap is cropped only for a partial selection; a full-frame copy uses the
                // snapshot as it is.
                copySnapshot = new CroppedBitmap(snapshot, selectionRectangle);
            }
            else
            {
                data.Arg = "Fullscreen";
            }

            //store the copySnapshot and all necessary information in the clipboarddata

            data.Data = Snapshot.BitmapSourceToArray(copySnapshot);
            // The raw bitmap bytes go under the custom format together with the device and tag. A
            // standard image is added as well, so other applications can paste it.
            dataObject.SetData("application/x-mil-image", data);

            dataObject.SetImage(copySnapshot);
            //save complete package to the clipboard
            try
            {
                // Clipboard.SetDataObject can throw when another process holds the clipboard; the
                // failure is traced, not rethrown.
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("Failed to copy Screenshot to clipboard: {0}", e);
            }
        }

        /// <summary>
        /// Asks whichever live view type is hosted for a frame. The result is null when no input is
        /// current, no view is hosted, or the view is of another type.
        /// </summary>
        private BitmapSource MakeSnapshot()
        {
            if (CaptureVM.Instance.CurrentInput == null)
                return null;

            BitmapSource snapshot = null;

            var rgbCaptureImage = CaptureImageView as RGBCaptureImage;
            if (rgbCaptureImage != null)
            {
                snapshot = rgbCaptureImage.TakeSnapshot();
            }
            else
            {
                var basicCaptureControl = CaptureImageView as BasicCaptureControl;
                if (basicCaptureControl != null)
                    snapshot = basicCaptureControl.TakeSnapshot();
            }
            return snapshot;

        }

        #endregion Image Manipulation

        #region Animations

        private void StartSelectScreenAnimation(FrameworkElement elementToZoom)
        {
            // Renders the tapped button at 96 DPI. One pixel is added to each side so fractional
            // sizes are covered; a width of 120.6 gives 121.
            RenderTargetBitmap source = new RenderTargetBitmap(
                (int)elementToZoom.ActualWidth + 1, 
                (int)elementToZoom.ActualHeight + 1,
                96, 
                96, 
                PixelFormats.Pbgra32);

            // RenderTargetBitmap draws the element at its offset within its parent. Arranging it
            // temporarily at minus its margin puts its content at the bitmap origin.
            ModifyPosition(elementToZoom);
            source.Render(elementToZoom);
            ModifyPositionBack(elementToZoom);

            source.Freeze();

            // Both rectangles are converted to uxTransitionsContainer coordinates, so the copy can
            // fly from the button to the placeholder.
            Rect source_bounds = elementToZoom.TransformToVisual(uxTransitionsContainer).TransformBounds(new Rect(elementToZoom.RenderSize));
            Rect target_bounds = uxCapturePlaceHolder.TransformToVisual(uxTransitionsContainer).TransformBounds(new Rect(uxCapturePlaceHolder.RenderSize));

            Image img = new Image();
            img.BeginInit();
            img.Source = source;
            img.Width = source_bounds.Width;
            img.Height = source_bounds.Height;
            img.Name = "animation";
            img.SetValue(Canvas.LeftProperty, source_bounds.Left);
            img.SetValue(Canvas.TopProperty, source_bounds.Top);

            img.Stretch = Stretch.Fill;

            img.EndInit();

            uxTransitionsContainer.Children.Add(img);

            TimeSpan duration = TimeSpan.FromMilliseconds(200);

            DoubleAnimation left_animation = new DoubleAnimation(source_bounds.Left, target_bounds.Left, duration);
            DoubleAnimation top_animation = new DoubleAnimation(source_bounds.Top, target_bounds.Top, duration);
            DoubleAnimation width_animation = new DoubleAnimation(source_bounds.Width, target_bounds.Width, duration);
            DoubleAnimation height_animation = new DoubleAnimation(source_bounds.Height, target_bounds.Height, duration);

            DoubleAnimation opacityAnimation = new DoubleAnimation(1.0, 0, duration);
            // The image is removed when the height animation completes; all five animations share
            // the same 200 ms duration.
            height_animation.Completed += (s, a) => { uxTransitionsContainer.Children.Remove(img); };

            img.BeginAnimation(Canvas.LeftProperty, left_animation);
            img.BeginAnimation(Canvas.TopProperty, top_animation);
            img.BeginAnimation(Canvas.WidthProperty, width_animation);
            img.BeginAnimation(Canvas.HeightProperty, height_animation);
            img.BeginAnimation(Canvas.OpacityProperty, opacityAnimation);
        }

        private void StartGotoOverviewAnimation(FrameworkElement elementToZoom)
        {
            RenderTargetBitmap source = new RenderTargetBitmap(
                (int)elementToZoom.ActualWidth + 1,
                (int)elementToZoom.ActualHeight + 1,
                96,
                96,
                PixelFormats.Pbgra32);

            ModifyPosition(elementToZoom);
            source.Render(elementToZoom);
            ModifyPositionBack(elementToZoom);

            source.Freeze();

            // Here the flight is reversed: the placeholder's bitmap shrinks toward the picker
            // list's size.
            Rect source_bounds = uxCaptureSelectionItems.TransformToVisual(uxTransitionsContainer).TransformBounds(new Rect(uxCaptureSelectionItems.RenderSize));
            Rect target_bounds = elementToZoom.TransformToVisual(uxTransitionsContainer).TransformBounds(new Rect(elementToZoom.RenderSize));

            // Returns before adding any image when either height is about zero, for example before
            // layout, because the scale divides by the target height.
            if (Math.Abs(source_bounds.Height) < Tolerance || Math.Abs(target_bounds.Height) < Tolerance)
                return;

            ScaleTransform scaleTransform = new ScaleTransform();

            Image img = new Image();
            img.BeginInit();
            img.Source = source;
            img.Width = target_bounds.Width;
            img.Height = target_bounds.Height;
            img.Name = "animation";
            img.Stretch = Stretch.Uniform;
            img.RenderTransformOrigin = new Point(0.5, 0.5);
            img.RenderTransform = scaleTransform;

            img.EndInit();

            uxTransitionsContainer.Children.Add(img);

            TimeSpan duration = TimeSpan.FromMilliseconds(200);

            // The bitmap scales from full size to the ratio of the two heights: a 200 px list and
            // an 800 px placeholder give 0.25. The same factor is used on both axes around the
            // centre, while the image fades out.
            DoubleAnimation scaleAnimation = new DoubleAnimation(1.0, source_bounds.Height/target_bounds.Height, duration);

            DoubleAnimation opacityAnimation = new DoubleAnimation(1.0, 0, duration);
            scaleAnimation.Completed += (s, a) => { uxTransitionsContainer.Children.Remove(img); };

            scaleTransform.BeginAnimation(ScaleTransform.ScaleXProperty, scaleAnimation);
            scaleTransform.BeginAnimation(ScaleTransform.ScaleYProperty, scaleAnimation);
            img.BeginAnimation(Canvas.OpacityProperty, opacityAnimation);
        }

        private void ModifyPosition(FrameworkElement fe)
        {
            // The slot size includes the margins, so arranging at the negative margin puts the
            // content box at (0,0).
            Size calculatedSize = new Size(fe.ActualWidth + fe.Margin.Left + fe.Margin.Right, fe.ActualHeight + fe.Margin.Top + fe.Margin.Bottom);

            fe.Measure(calculatedSize);
            fe.Arrange(new Rect(-fe.Margin.Left, -fe.Margin.Top, calculatedSize.Width, calculatedSize.Height));
        }

        private void ModifyPositionBack(FrameworkElement fe)
        {
            if (fe != null)
            {
                // Measures against an empty size after the render, leaving the element for the
                // next layout pass to size again.
                fe.Measure(new Size());
            }
        }

        #endregion Animations
    }

    /// <summary>
    /// Lets a bare Visual, which need not be a UIElement, sit in the element tree. BindableChild
    /// makes it data-bindable, and ContentProperty lets XAML content set Child directly.
    /// </summary>
    [ContentProperty("Child")]
    public class VisualWrapper : FrameworkElement
    {
        public static readonly DependencyProperty BindableChildProperty =
            DependencyProperty.Register("BindableChild", typeof(Visual), typeof(VisualWrapper),
                    new UIPropertyMetadata(null, BindableChildChanged));

        public Visual BindableChild
        {
            get { return (Visual)GetValue(BindableChildProperty); }
            set { SetValue(BindableChildProperty, value); }
        }

        private static void BindableChildChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var wrapper = (VisualWrapper)obj;
            // Forwards the bound value to Child; setting Child directly does not update
            // BindableChild.
            wrapper.Child = (Visual)args.NewValue;
        }

        private Visual child = null;

        public Visual Child
        {
            get
            {
                return child;
            }
            // The old child is detached with RemoveVisualChild before the new one is attached, so
            // there is never more than one visual child.
            set
            {
                if (child != null)
                {
                    RemoveVisualChild(child);
                }

                child = value;

                if (child != null)
                {
                    AddVisualChild(child);
                }
            }
        }

        protected override Visual GetVisualChild(int index)
        {
            // Only index 0 is valid, and only while a child exists; any other request throws.
            if (child != null && index == 0)
            {
                return child;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        protected override int VisualChildrenCount
        {
            get
            {
                if (child == null)
                    return 0;

                return 1;
            }
        }

    }

    /// <summary>
    /// Drives a VisualTarget attached to a HostVisual, so a visual tree set as RootVisual is
    /// composed into that HostVisual. IsDisposed always reports false.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
         readonly VisualTarget _visualTarget;

         public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            _visualTarget = new VisualTarget(hostVisual);
        }

         public override Visual RootVisual
        {
            get { return _visualTarget.RootVisual; }

            set
            {
                // The old root is kept so RootChanged can report the change from old to new.
                Visual oldRoot = _visualTarget.RootVisual;

                // Set the root visual of the VisualTarget.  This visual will
                // now be used to visually compose the scene.
                _visualTarget.RootVisual = value;

                // Tell the PresentationSource that the root visual has
                // changed.  This kicks off a bunch of stuff like the
                // Loaded event.
                RootChanged(oldRoot, value);

                // Kickoff layout...
                UIElement rootElement = value as UIElement;
                if (rootElement != null)
                {
                    // An infinite constraint lets the root take its content size; a root that
                    // wants 300x200 is then arranged at (0,0,300,200), with no parent to lay it
                    // out.
                    rootElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    rootElement.Arrange(new Rect(rootElement.DesiredSize));
                }
            }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return _visualTarget;
        }

        public override bool IsDisposed
        {
            get { return false; }
        }
    }
}
