// Working replacement for the input framework's app-menu page: the base of the pages an app menu shows.
using System.Windows.Controls;

namespace InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages
{
    public class AppMenuContentPage : UserControl
    {
    }
}
