// Working replacement for the WPF tray icon library, over the WinForms NotifyIcon: shows the
// program's icon in the notification area, its balloon tips, its ContextMenu on a right click
// and runs DoubleClickCommand on a double click.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using Forms = System.Windows.Forms;

[assembly: XmlnsDefinition("http://www.hardcodet.net/taskbar", "Hardcodet.Wpf.TaskbarNotification")]

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// The values are those of the WinForms ToolTipIcon they stand for.
    /// </summary>
    public enum BalloonIcon
    {
        Info = (int)Forms.ToolTipIcon.Info
    }

    public class TaskbarIcon : FrameworkElement
    {
        public static readonly DependencyProperty DoubleClickCommandProperty =
            DependencyProperty.Register(nameof(DoubleClickCommand), typeof(ICommand), typeof(TaskbarIcon));

        private readonly Forms.NotifyIcon mNotifyIcon = new Forms.NotifyIcon();

        public TaskbarIcon()
        {
            mNotifyIcon.Icon = Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location);
            mNotifyIcon.Text = Assembly.GetEntryAssembly().GetName().Name;
            mNotifyIcon.BalloonTipClicked += (s, a) => TrayBalloonTipClicked?.Invoke(this, new RoutedEventArgs());
            mNotifyIcon.MouseUp += OnMouseUp;
            mNotifyIcon.MouseDoubleClick += (s, a) =>
            {
                if (DoubleClickCommand != null && DoubleClickCommand.CanExecute(null))
                {
                    DoubleClickCommand.Execute(null);
                }
            };
            mNotifyIcon.Visible = true;
            // The icon stays in the notification area until it is disposed.
            Dispatcher.ShutdownStarted += (s, a) => mNotifyIcon.Dispose();
        }

        public event RoutedEventHandler TrayBalloonTipClicked;

        public ICommand DoubleClickCommand
        {
            get { return (ICommand)GetValue(DoubleClickCommandProperty); }
            set { SetValue(DoubleClickCommandProperty, value); }
        }

        public void ShowBalloonTip(string title, string message, BalloonIcon symbol)
        {
            mNotifyIcon.ShowBalloonTip(10000, title, message, (Forms.ToolTipIcon)symbol);
        }

        private void OnMouseUp(object sender, Forms.MouseEventArgs e)
        {
            if (e.Button == Forms.MouseButtons.Right && ContextMenu != null)
            {
                ContextMenu.DataContext = DataContext;
                ContextMenu.Placement = PlacementMode.MousePoint;
                ContextMenu.IsOpen = true;
            }
        }
    }
}
