using System.Windows.Controls;
using Capture.ViewModel;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;

namespace Capture.AppMenu
{
	/// <summary>
	/// Interaction logic for InfoContent.xaml
	/// </summary>
	public partial class InfoContent : AppMenuContentPage
	{
		public InfoContent()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
            DataContext = CaptureVM.Instance;
		}
	}
}
