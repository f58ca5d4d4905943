// Working replacement for the input framework's update dialog (plain WPF). Install starts the updater
// and ends the program, so that the installer can replace its files; Later closes the dialog.
using System.Windows;

namespace InputFramework.MultiUserControls.Controls.Update
{
    public partial class UpdateWindow
    {
        public UpdateWindow(UpdateWindowViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }

        public UpdateWindowViewModel ViewModel { get; }

        private void OnInstallClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Install();
            Close();
            Application.Current.Shutdown();
        }

        private void OnLaterClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
