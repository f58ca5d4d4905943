/*
 * Takes a typed file path. Load stores the text in FileName and closes with DialogResult true, and
 * any other close yields false.
 */
using System.Windows;
using System.Windows.Controls;

namespace Core.GUI
{
    /// <summary>
    /// Interaction logic for SimpleFileLoadDialog.xaml
    /// </summary>
    public partial class SimpleFileLoadDialog : Window
    {
        public SimpleFileLoadDialog()
        {
            InitializeComponent();
        }
        public string FileName { get; set; }
        private void OnLoadClick(object sender, RoutedEventArgs e)
        {
            FileName = uxPathToFile.Text;

            DialogResult = true;
            Close();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Still unset when the window is closed without Load.
            if(!DialogResult.HasValue)
            {
                DialogResult = false;
            }
            base.OnClosing(e);
        }
    }
}
