// Working replacement for the input framework's quick-access bar entry (a view model): a button that runs
// a command, or a sub-menu with child entries.
using System.Collections.ObjectModel;
using System.Windows.Input;
using InputFramework.MultiUserControls.Utilities;

namespace InputFramework.MultiUserControls.Controls
{
    public class QuickAccessBarMenuItem : BindableObject
    {
        private string _label;
        private bool _isVisible = true;
        private bool _isExpanded;

        public QuickAccessBarMenuItem(IconSet icon, string label, string toolTip, ICommand command = null, object commandParameter = null)
        {
            Icon = icon;
            _label = label;
            ToolTip = toolTip;
            Command = command;
            CommandParameter = commandParameter;
        }

        public IconSet Icon { get; }

        public string ToolTip { get; }

        public ICommand Command { get; }

        public object CommandParameter { get; }

        public string Name { get; set; }

        /// <summary>
        /// Entries of the sub-menu; null for a plain button.
        /// </summary>
        public ObservableCollection<QuickAccessBarMenuItem> Childs { get; set; }

        /// <summary>
        /// Text next to the icon; null for an icon-only button.
        /// </summary>
        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Whether the sub-menu's entries are shown.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }
    }
}
