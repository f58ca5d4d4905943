/*
 * Code-behind for the main window, bound to the shared CoreGuiViewModel instance. It hides itself
 * when minimized and is dragged by a border through a manual capture-and-track loop. Other
 * handlers react to clicks on the address text and on a pen panel, and Ctrl+D opens a diagnostics
 * window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Effects;
using Licensing;

namespace Core.GUI
{
	public partial class MainGui : Window
	{
		private Point mLastDragPoint;

		public MainGui()
		{
			InitializeComponent();

			DataContext = CoreGuiViewModel.Instance;
			
		}
        private void Window_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
                Hide();
        }

        private void border_MouseDown(object sender, MouseButtonEventArgs e) {
			MyDragMove();

		}

		private void MyDragMove()
		{
			// Screen coordinates are used so the delta stays correct while the window moves under
			// the pointer.
			mLastDragPoint = PointToScreen(Mouse.GetPosition(this));
			// Capture keeps move and up events arriving even if the pointer outruns the window.
			// The handlers are removed on mouse up, so each drag subscribes once.
			Mouse.Capture(this);
			PreviewMouseMove += OnDragMouseMove;
			PreviewMouseUp += OnDragMouseUp;
		}

		private void OnDragMouseUp(object sender, MouseButtonEventArgs e)
		{
			PreviewMouseMove -= OnDragMouseMove;
			PreviewMouseUp -= OnDragMouseUp;
			Mouse.Capture(null);
		}

		private void OnDragMouseMove(object sender, MouseEventArgs e)
		{
			Point newLocation = PointToScreen(e.GetPosition(this));
			// A move from (100,50) to (103,48) shifts Left by 3 and Top by -2.
			Vector delta = Point.Subtract(newLocation, mLastDragPoint);
			mLastDragPoint = newLocation;
			this.Top += delta.Y;
			this.Left += delta.X;
		}

		private void uxSerialNumber_MouseUp(object sender, MouseButtonEventArgs e)
		{
			if (GalroTixLicense.IsObfuscatedAndLocked)
			{
				GalroTixLicense.OpenLicenseDialog();
			}
			else
			{
				MessageBox.Show("This is a development version. This message should not appear in a release version.");
			}

		}

		private void uxAddressText_MouseUp(object sender, MouseButtonEventArgs e)
		{
			string address = "http://www.vendor.example";
			ProcessAsUser.Launch(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\explorer.exe " + address);
			
			
		}

		private void SetHandled(object sender, RoutedEventArgs e) {
			e.Handled = true;
		}

		private void OnKeyUp(object sender, KeyEventArgs e)
		{
			// Either Ctrl key counts, and each press opens a new diagnostics window.
			if (e.Key == Key.D && (e.KeyboardDevice.IsKeyDown(Key.RightCtrl) || e.KeyboardDevice.IsKeyDown(Key.LeftCtrl)))
			{
				DiagnosticsWindow window = new DiagnosticsWindow();
				window.Show();
			}

		}

        private void uxPenControlPanel_MouseUp(object sender, MouseButtonEventArgs e) {
            // The click source may be a content element such as a text run rather than a
            // FrameworkElement, so both are checked for a PenViewModel data context. Only a
            // disabled pen opens the vendor page.
            var content = e.OriginalSource as System.Windows.FrameworkContentElement;
            var element = e.OriginalSource as FrameworkElement;
            PenViewModel penViewModel = null;
            if (element != null) {
                penViewModel = element.DataContext as PenViewModel;
            } else if (content != null) {
                penViewModel = content.DataContext as PenViewModel;
            }

            if (penViewModel != null) {
                if (penViewModel.IsDisabled) {
                    string address = "http://vendor.example/get-wall-pro";
                    ProcessAsUser.Launch(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\explorer.exe " + address);
                }
            }
        }
    }
}
