using System.Windows;
using System.Windows.Controls;

namespace Core.GUI {
	/// <summary>
	/// Interaction logic for DiagnosticsWindow.xaml
	/// </summary>
	public partial class DiagnosticsWindow : Window {

		public DiagnosticsWindow() {
			InitializeComponent();
		}
	}
}
