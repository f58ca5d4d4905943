// Working replacement for the input framework's splash screen: a borderless topmost window showing the
// caller's content with a status line that rolls through the given messages, and an edition label.
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace InputFramework.MultiUserControls.Dialogs
{
    public class SplashWindow : Window
    {
        private readonly TextBlock _message;
        private readonly TextBlock _edition = new TextBlock
        {
            HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(8)
        };
        private readonly DispatcherTimer _rollTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
        private readonly Stopwatch _shownFor = Stopwatch.StartNew();
        private string[] _rollingMessages;
        private int _nextMessage;

        /// <param name="content">What the splash screen shows (e.g. an image).</param>
        /// <param name="rollingMessages">Status messages shown in turn.</param>
        /// <param name="messageMargin">Position of the status line over the content.</param>
        /// <param name="messageAlignment">Alignment of the status text.</param>
        public SplashWindow(object content, string[] rollingMessages, Thickness messageMargin, TextAlignment messageAlignment)
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ShowInTaskbar = false;
            Topmost = true;
            _message = new TextBlock { Margin = messageMargin, TextAlignment = messageAlignment, VerticalAlignment = VerticalAlignment.Top };
            var root = new Grid();
            root.Children.Add(new ContentPresenter { Content = content });
            root.Children.Add(_message);
            root.Children.Add(_edition);
            Content = root;
            _rollTimer.Tick += (s, e) => ShowNextMessage();
            Closed += (s, e) => _rollTimer.Stop();
            UpdateRollingMessages(rollingMessages);
        }

        /// <summary>
        /// Shows a fixed message instead of the rolling ones.
        /// </summary>
        public void SetLoadingMessage(string message)
        {
            _rollTimer.Stop();
            _message.Text = message;
        }

        public void UpdateRollingMessages(string[] messages)
        {
            _rollingMessages = messages;
            _nextMessage = 0;
            ShowNextMessage();
            _rollTimer.Start();
        }

        public void UpdateEdition(string edition)
        {
            _edition.Text = edition;
        }

        /// <summary>
        /// Closes the window once it has been shown for at least <paramref name="minimumDisplayDuration"/>.
        /// </summary>
        public void Close(TimeSpan minimumDisplayDuration)
        {
            var remaining = minimumDisplayDuration - _shownFor.Elapsed;
            if (remaining <= TimeSpan.Zero)
            {
                Close();
                return;
            }
            var timer = new DispatcherTimer { Interval = remaining };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                Close();
            };
            timer.Start();
        }

        private void ShowNextMessage()
        {
            if (_rollingMessages.Length > 0)
            {
                _message.Text = _rollingMessages[_nextMessage++ % _rollingMessages.Length];
            }
        }
    }
}
