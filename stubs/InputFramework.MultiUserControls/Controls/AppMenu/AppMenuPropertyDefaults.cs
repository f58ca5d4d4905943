// Working replacement for the input framework's app-menu defaults, set by a program before it opens its window.
using System.Windows;

namespace InputFramework.MultiUserControls.Controls.AppMenu
{
    public static class AppMenuPropertyDefaults
    {
        /// <summary>
        /// Whether the user may move the menu to the other side of the window.
        /// </summary>
        public static bool IsSwitchingMenuAlignmentAllowed { get; set; }

        public static VerticalAlignment DefaultMenuItemsVerticalAlignment { get; set; } = VerticalAlignment.Top;
    }
}
