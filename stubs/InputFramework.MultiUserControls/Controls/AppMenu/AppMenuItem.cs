// Working replacement for the input framework's app-menu entry: shows a page when selected, or runs a command.
using System.Windows.Input;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;

namespace InputFramework.MultiUserControls.Controls.AppMenu
{
    public class AppMenuItem
    {
        public AppMenuItem(IconSet icon, string title, string toolTip, AppMenuContentPage content, ICommand command = null)
        {
            Icon = icon;
            Title = title;
            ToolTip = toolTip;
            Content = content;
            Command = command;
        }

        public IconSet Icon { get; }

        public string Title { get; }

        public string ToolTip { get; }

        /// <summary>
        /// The page shown while the entry is selected; null for an entry that only runs <see cref="Command"/>.
        /// </summary>
        public AppMenuContentPage Content { get; }

        public ICommand Command { get; }
    }
}
