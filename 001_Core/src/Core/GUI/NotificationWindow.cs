/*
 * A small borderless topmost window beside a pen's screen position that tells the pen's state
 * (disconnected, low battery, waiting for a right click, ...). It takes no input.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Core.GUI
{
    internal class NotificationWindow : Window
    {
        /// <summary>
        /// Distance from the pen tip, so the window does not cover what the pen points at.
        /// </summary>
        private const double Offset = 16;

        private readonly TextBlock mText = new TextBlock { Margin = new Thickness(6, 3, 6, 3), Foreground = Brushes.White };

        public NotificationWindow()
        {
            Title = "Notification";
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
            Topmost = true;
            ShowInTaskbar = false;
            ShowActivated = false;
            Focusable = false;
            IsHitTestVisible = false;
            Background = Brushes.DimGray;
            Content = mText;
        }

        public void ShowState(PenViewModel pen)
        {
            var states = new List<string>();
            if (!pen.IsConnected)
            {
                states.Add("disconnected");
            }
            if (pen.LowBattery)
            {
                states.Add("low battery");
            }
            if (pen.WaitForRightMouse)
            {
                states.Add("hold for right click");
            }
            if (pen.DisplayRightMousePressedFeedback)
            {
                states.Add("right click");
            }
            if (pen.CannotEmulateMouse)
            {
                states.Add("no mouse here");
            }
            mText.Text = "Pen " + pen.ShortPenSerial + ": " + string.Join(", ", states);
            Left = pen.ScreenPositionX + Offset;
            Top = pen.ScreenPositionY + Offset;
            Show();
        }
    }
}
