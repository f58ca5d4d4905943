// Working replacement for the input framework's quick-access bar (a view model): the entries of the
// window's toolbar, in two groups, and the space the bar leaves free at the window's edges.
using System.Collections.ObjectModel;

namespace InputFramework.MultiUserControls.Controls
{
    public class QuickAccessBarViewModel
    {
        public ObservableCollection<QuickAccessBarMenuItem> FileOptions { get; } = new ObservableCollection<QuickAccessBarMenuItem>();

        public ObservableCollection<QuickAccessBarMenuItem> ScopeOptions { get; } = new ObservableCollection<QuickAccessBarMenuItem>();

        public double MinMarginLeft { get; set; }

        public double MinMarginRight { get; set; }

        public QuickAccessBarViewModel AddScopeOptions(QuickAccessBarMenuItem item)
        {
            ScopeOptions.Add(item);
            return this;
        }
    }
}
