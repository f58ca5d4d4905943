/*
 * Runs the view model's Stop command when Enter is released in this view.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;

namespace Core.GUI
{
    public partial class EventRecorderView : UserControl
    {
        public EventRecorderView()
        {
            InitializeComponent();
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
#pragma warning disable CA1062 // Validate arguments of public methods
                // Nothing happens unless DataContext is an EventRecorderViewModel and Stop reports
                // that it can execute.
                if (DataContext is EventRecorderViewModel eventRecorderViewModel && eventRecorderViewModel.Stop.CanExecute(null))
                    eventRecorderViewModel.Stop.Execute(null);
#pragma warning restore CA1062 // Validate arguments of public methods
            }
        }
    }
}
