/*
 * Wires up the view model once the window loads and runs the update. It then closes the window
 * itself, unless an error flagged it to stay open, which leaves closing to the Close button.
 */
using System;
using System.Linq;
using System.Windows;
using InputFramework.MultiUserControls.Utilities;
using JetBrains.Annotations;

namespace SelnoRix
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow
	{
		public MainWindow()
		{
			InitializeComponent();

			Loaded += OnLoaded;
		}

		[UsedImplicitly, AssertionMethod]
		private async void OnLoaded(object sender, RoutedEventArgs e)
		{
			mainViewModel.AskToContinueFunc = message => MessageBox.Show(message, "Jalnezo Updater", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

			// check if there are valid command line args that could point to existing files; first one is used to restart
			mainViewModel.RestartApplicationPath = Environment.GetCommandLineArgs().Skip(1).FirstOrDefault(arg => !arg.StartsWith("--") && arg.IsPathToExistingFile());

			// Both values above must be set before this call, since StartAsync reads them during
			// the update.
			await mainViewModel.StartAsync();

			if (!mainViewModel.DoNotCloseAutomatically)
			{
				Close();
			}
		}

		[UsedImplicitly, AssertionMethod]
		private void OnCloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
