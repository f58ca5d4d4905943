// Working replacement for the input framework's visual tree helper.
using System;
using System.Windows;
using System.Windows.Media;

namespace InputFramework.MultiUserControls.Utilities
{
    public static class VisualHelper
    {
        /// <summary>
        /// Returns the element itself or its nearest visual ancestor that is of the given type, or null.
        /// </summary>
        public static DependencyObject GetFirstParentOfType(DependencyObject element, Type type)
        {
            while (element != null && !type.IsInstanceOfType(element))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element;
        }
    }
}
