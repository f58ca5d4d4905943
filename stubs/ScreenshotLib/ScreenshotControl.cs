// Working replacement for the screenshot selection control: shows a frozen frame, lets a rectangle be
// dragged over it and gives that rectangle in the frame's pixels.
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ScreenshotLib
{
    public delegate void SelectionCompletedEventHandler(Rect selection, Point startSelectionPoint, Point endSelectionPoint);

    public class ScreenshotControl : FrameworkElement
    {
        private BitmapSource _screenshotSource;
        private Point _start;
        private Rect _selection = Rect.Empty;

        public event RoutedEventHandler SelectionEnded;

        public event SelectionCompletedEventHandler SelectionCompletedEvent;

        public BitmapSource ScreenshotSource
        {
            get => _screenshotSource;
            set
            {
                _screenshotSource = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The selection in pixels of <see cref="ScreenshotSource"/>; empty before the control has been laid out.
        /// </summary>
        public Int32Rect SelectionRectInPixels
        {
            get
            {
                if (_screenshotSource == null || _selection.IsEmpty || ActualWidth < 1 || ActualHeight < 1)
                {
                    return Int32Rect.Empty;
                }

                var scaleX = _screenshotSource.PixelWidth / ActualWidth;
                var scaleY = _screenshotSource.PixelHeight / ActualHeight;
                return new Int32Rect((int)(_selection.X * scaleX), (int)(_selection.Y * scaleY),
                    (int)(_selection.Width * scaleX), (int)(_selection.Height * scaleY));
            }
        }

        public void StartSelection(Point p)
        {
            _start = p;
            UpdateSelection(p);
        }

        public void UpdateSelection(Point p)
        {
            _selection = new Rect(_start, p);
            InvalidateVisual();
        }

        public void EndSelection(Point p)
        {
            UpdateSelection(p);
            SelectionEnded?.Invoke(this, new RoutedEventArgs());
            SelectionCompletedEvent?.Invoke(_selection, _start, p);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_screenshotSource != null)
            {
                drawingContext.DrawImage(_screenshotSource, new Rect(RenderSize));
            }

            if (!_selection.IsEmpty)
            {
                drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 2), _selection);
            }
        }
    }
}
