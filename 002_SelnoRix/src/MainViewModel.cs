/*
 * Runs one update pass and shows its state to the window through change-notifying properties.
 * StartAsync marks processing and calls UpdateAppsAsync. That method takes the package from
 * PackageFactory or, failing that, from legacy edition detection, checks for a newer version,
 * downloads and installs it, and may relaunch an application. Failures go through SetError, whose
 * DoNotCloseAutomatically flag keeps the window open and blocks the relaunch. The window must set
 * AskToContinueFunc and RestartApplicationPath before calling StartAsync.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using InputFramework.MultiUserControls.Utilities;
using JetBrains.Annotations;
using Telemetry.Update;
using Telemetry.Update.Services;

namespace SelnoRix
{
	public class MainViewModel : INotifyPropertyChanged
	{
		private bool _isProcessing;
		private string _message;
		private bool _doNotCloseAutomatically;
		private string _nameAndVersion = "Jalnezo Updater 3.11.160";
		private Func<string, bool> _askToContinueFunc;
		private string _restartApplicationPath;

		public event PropertyChangedEventHandler PropertyChanged;

		public MainViewModel()
		{
		}

		public bool CanClose => !IsProcessing;

		public bool IsProcessing
		{
			get => _isProcessing;
			set
			{
				if (_isProcessing == value)
				{
					return;
				}

				_isProcessing = value;
				// CanClose is computed from this field, so its change is raised here; without it
				// the Close button would not re-enable.
				RaisePropertyChanged(PropertyChangedArgs.CanClose);
				RaisePropertyChanged(PropertyChangedArgs.IsProcessing);
			}
		}

		public string Message
		{
			get => _message;
			set
			{
				if (string.Equals(_message, value, StringComparison.Ordinal))
				{
					return;
				}

				_message = value;
				RaisePropertyChanged(PropertyChangedArgs.Message);
			}
		}

		public string NameAndVersion
		{
			get => _nameAndVersion;
			set
			{
				if (string.Equals(_nameAndVersion, value, StringComparison.Ordinal))
				{
					return;
				}

				_nameAndVersion = value;
				RaisePropertyChanged(PropertyChangedArgs.NameAndVersion);
			}
		}

		public bool DoNotCloseAutomatically
		{
			get => _doNotCloseAutomatically;
			set
			{
				if (_doNotCloseAutomatically == value)
				{
					return;
				}

				_doNotCloseAutomatically = value;
				RaisePropertyChanged(PropertyChangedArgs.DoNotCloseAutomatically);
			}
		}

		public Func<string, bool> AskToContinueFunc
		{
			get => _askToContinueFunc;
			set
			{
				if (Equals(_askToContinueFunc, value))
				{
					return;
				}

				_askToContinueFunc = value;
				RaisePropertyChanged(PropertyChangedArgs.AskToContinueFunc);
			}
		}

		public string RestartApplicationPath
		{
			get => _restartApplicationPath;
			set
			{
				if (string.Equals(_restartApplicationPath, value, StringComparison.Ordinal))
				{
					return;
				}

				_restartApplicationPath = value;
				RaisePropertyChanged(PropertyChangedArgs.RestartApplicationPath);
			}
		}

		/// <summary>
		/// Start method.
		/// </summary>
		[UsedImplicitly]
		public async Task StartAsync()
		{
			IsProcessing = true;

			// Replaces the shared update service before any package lookup, so the check below
			// goes through LocalFilePackageUpdateService.
			if (UpdateConfig.IsUpdateTest)
			{
				Singleton<PackageUpdateService>.Instance.Implementation = new LocalFilePackageUpdateService();
			}

			try
			{
				var jalnezoUpdated = await UpdateAppsAsync();

				// Only false means no newer version. Errors and missing configuration return true,
				// so this message does not overwrite their error text.
				if (!jalnezoUpdated)
				{
					Message = "No update found. Exiting...";
					await Task.Delay(TimeSpan.FromSeconds(5));
				}
			}
			finally
			{
				// Runs even if an exception escapes, so CanClose always returns to true.
				IsProcessing = false;
			}
		}

		/// <summary>
		/// Every failure path ends here; the flag keeps the window open for the message and
		/// suppresses the relaunch of the application.
		/// </summary>
		private void SetError(string message)
		{
			Message = message;
			DoNotCloseAutomatically = true;
		}

		/// <summary>
		/// Task to check for Jalnezo apps updates and update them.
		/// </summary>
		private async Task<bool> UpdateAppsAsync()
		{
			try
			{
				var package = PackageFactory.Current;
				if (package == null)
				{
					// we're running as JalnezoInstaller? then this is the migration update to the new msi based packages
					Trace.TraceInformation("package.config is not in the parent directory, detecting if this is running as JalnezoInstaller for migration to the new msi packages...");
					package = Jalnezo310EditionDetection.Detect();
					if (package != null)
					{
						Trace.TraceInformation("Detected migration update to " + package.Name);
					}
				}

				if (package == null)
				{
					SetError("Cannot find update configuration. Please try to update manually.");
					return true;
				}

				Trace.TraceInformation("Retrieving latest version info for " + package.Name + " ...");

				var packageVersion = await package.CheckUpdateAvailableAsync(false);
				if (packageVersion == null)
				{
					Trace.TraceInformation("No newer version was found");

					// No update found...
					return false;
				}

				await DownloadAndInstallAsync(packageVersion);

				// A failed download or install has set DoNotCloseAutomatically, so the application
				// is relaunched only after a clean install and only if the path still exists.
				if (!DoNotCloseAutomatically && RestartApplicationPath != null && File.Exists(RestartApplicationPath))
				{
					try
					{
						Process.Start(RestartApplicationPath);
						Message = "Restarting updated application...";
						// Keeps the message visible for two seconds before StartAsync returns and
						// the window closes.
						await Task.Delay(TimeSpan.FromSeconds(2));
					}
					catch (Exception e)
					{
						Trace.TraceWarning("Failed to start application " + RestartApplicationPath + " because of " + e.Message);
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceError($"Update of Jalnezo Updater failed with error: {ex}");
				SetError("Update of Jalnezo Updater failed with error '" + ex.Message + "'");
			}

			return true;
		}

		private async Task DownloadAndInstallAsync(PackageVersion packageVersion)
		{
			Trace.TraceInformation("Downloading updates for " + packageVersion.Title + " ...");
			Message = "Downloading";
			// The callback captures this to limit the message to one change per 500 ms. For
			// example, callbacks at 200, 600 and 900 ms update it only at 600, because the clock
			// starts here.
			var lastUpdate = DateTime.UtcNow;
			var installer = await packageVersion.DownloadAsync(
				progress =>
				{
					if (DateTime.UtcNow - lastUpdate >= TimeSpan.FromMilliseconds(500))
					{
						// N0 shows the percentage with no decimal places.
						Message = string.Format("Downloading ({0:N0})", progress.ProgressPercentage);
						lastUpdate = DateTime.UtcNow;
					}
					return false;
				});

			if (installer == null)
			{
				// Download cancelled
				Trace.TraceError("Installer delegate is null");
				SetError("Download failed");
				return;
			}

			Message = "Installing updates...";

			try
			{
				await installer(); // might actually start without a restart
			}
			catch (Exception ex)
			{
				Trace.TraceError($"Error while installing: {ex}");
				SetError(packageVersion.Title + " failed to update.");
				return;
			}

			// Reached only after a successful install, since both failure paths above return.
			if (SoftwareInstaller.IsRestartPending())
			{
				// An unset AskToContinueFunc counts as No, so the computer is never restarted
				// without an answer.
				if (AskToContinueFunc?.Invoke("A restart is required for the update to be completed. Do you want to restart the computer now?") ?? false)
				{
					RestartComputer();
				}
			}
		}

		/// <summary>
		/// Runs shutdown through a hidden cmd window: -f forces applications closed, -r restarts,
		/// and -t 0 removes the delay.
		/// </summary>
		private static void RestartComputer()
		{
			Trace.TraceInformation("RestartComputer");
			// Flushed first because the forced restart ends this process with no further chance to
			// write the log.
			Trace.Flush();
			// Note that shutdown might not result in restart, eg. if you allow updates after power cycle the "Update and shut down" will do just that!
			Process.Start(new ProcessStartInfo
			{
				WindowStyle = ProcessWindowStyle.Hidden,
				FileName = "cmd",
				Arguments = "/C shutdown -f -r -t 0",
			});
		}

		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
		{
			PropertyChanged?.Invoke(this, eventArgs);
		}
	}
}
