// Working replacement for the input framework's help/about page: shows the running program's name and version.
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages
{
    public class HelpAboutContent : AppMenuContentPage
    {
        public HelpAboutContent()
        {
            var program = Assembly.GetEntryAssembly()?.GetName();
            Content = new TextBlock { Text = program?.Name + " " + program?.Version, Margin = new Thickness(24) };
        }
    }
}
