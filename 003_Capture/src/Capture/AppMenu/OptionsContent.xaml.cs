/*
 * Code-behind for the options page. When its list box selection changes while the page is shown,
 * it displays a restart-required information message.
 */
using System.Windows;
using System.Windows.Controls;
using InputFramework.MultiUserControls;
using InputFramework.MultiUserControls.Controls;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;
using InputFramework.MultiUserControls.Resources.i18n;

namespace Capture.AppMenu
{
	/// <summary>
	/// Interaction logic for OptionsContent.xaml
	/// </summary>
	public partial class OptionsContent : AppMenuContentPage
	{
		public OptionsContent()
		{
			this.InitializeComponent();

			// Insert code required on object creation below this point.
		}

        private void OnListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes raised while the page is not visible show no message.
            if(IsVisible)
                this.ShowInformationAsync(
                CommonTx.OptionsContent_ChangeLanguage_Title_An_application_restart_is_required, CommonTx.OptionsContent_ChangeLanguage_Title_Restart_required); 
        }
	}
}
