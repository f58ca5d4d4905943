// Working replacement for the input framework's in-app notifications: a "processing" window over the
// owner while a dialog is open, and an information message box.
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace InputFramework.MultiUserControls
{
    public static class FrameworkNotificationsExtensions
    {
        /// <summary>
        /// Shows the messages in a small borderless window centred on <paramref name="owner"/> until the result is disposed.
        /// </summary>
        public static IDisposable ShowProcessingFeedback(this Window owner, params string[] messages)
        {
            var feedback = new ProcessingFeedbackWindow
            {
                Owner = owner,
                WindowStartupLocation = owner == null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner,
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                SizeToContent = SizeToContent.WidthAndHeight,
                ShowInTaskbar = false,
                Content = new TextBlock { Text = string.Join(Environment.NewLine, messages), Margin = new Thickness(24), TextAlignment = TextAlignment.Center }
            };
            feedback.Show();
            return feedback;
        }

        /// <summary>
        /// Shows an information message box over the element's window once the current work on its thread is done.
        /// </summary>
        public static Task ShowInformationAsync(this FrameworkElement element, string message, string title)
        {
            return element.Dispatcher.InvokeAsync(
                () => MessageBox.Show(Window.GetWindow(element), message, title, MessageBoxButton.OK, MessageBoxImage.Information)).Task;
        }

        private class ProcessingFeedbackWindow : Window, IDisposable
        {
            public void Dispose()
            {
                Close();
            }
        }
    }
}
