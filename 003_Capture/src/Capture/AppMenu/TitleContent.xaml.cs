using System.Windows.Controls;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;
using InputFramework.MultiUserControls.Utilities;

namespace Capture.AppMenu
{
	/// <summary>
	/// Interaction logic for TitleContent.xaml
	/// </summary>
	public partial class TitleContent : AppMenuContentPage
	{
		public TitleContent()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
		}
    }
}
