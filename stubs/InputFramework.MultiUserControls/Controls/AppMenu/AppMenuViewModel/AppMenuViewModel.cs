// Working replacement for the input framework's app menu (a view model): the entries, the selected one
// and the title page.
using System.Collections.ObjectModel;
using System.Linq;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;
using InputFramework.MultiUserControls.Utilities;

namespace InputFramework.MultiUserControls.Controls.AppMenu.AppMenuViewModel
{
    public class AppMenuViewModel : BindableObject
    {
        private AppMenuContentPage _titleContent;
        private AppMenuItem _currentSelectedItem;

        public ObservableCollection<AppMenuItem> MenuItems { get; } = new ObservableCollection<AppMenuItem>();

        /// <summary>
        /// The page shown at the top of the menu.
        /// </summary>
        public AppMenuContentPage TitleContent
        {
            get => _titleContent;
            set
            {
                _titleContent = value;
                OnPropertyChanged(nameof(TitleContent));
            }
        }

        /// <summary>
        /// The entry whose page is shown; null when none is.
        /// </summary>
        public AppMenuItem CurrentSelectedItem
        {
            get => _currentSelectedItem;
            set
            {
                _currentSelectedItem = value;
                OnPropertyChanged(nameof(CurrentSelectedItem));
            }
        }

        public AppMenuViewModel Add(AppMenuItem item)
        {
            MenuItems.Add(item);
            return this;
        }

        /// <summary>
        /// Selects the entry added last.
        /// </summary>
        public AppMenuViewModel SetSelected()
        {
            CurrentSelectedItem = MenuItems.LastOrDefault();
            return this;
        }
    }
}
