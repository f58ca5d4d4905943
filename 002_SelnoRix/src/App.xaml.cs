/*
 * Starts trace logging in the constructor from application settings, so logs are captured before
 * any window opens. Telemetry is initialised later, on the Startup event, with the same log
 * directory.
 */
using System;
using System.Windows;
using InputFramework.MultiUserControls.Utilities;
using JetBrains.Annotations;
using Telemetry;
using static Telemetry.Config;

namespace SelnoRix
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App
	{
		internal static readonly Ids AppId = Ids.JalnezoInstaller;
		private static readonly string LogDir = TraceLoggingHelper.GetLogDir("Installer");

		public App()
		{
			TraceLoggingHelper.Instance.WPFTraceLevel = SelnoRix.Properties.Settings.Default.WPFTraceLoggingLevel;
			TraceLoggingHelper.Instance.DefaultTracingEnabled = SelnoRix.Properties.Settings.Default.DefaultTraceLoggingEnabled;
			TraceLoggingHelper.Start(LogDir);
			Startup += OnAppStartup;
		}

		[UsedImplicitly, AssertionMethod]
		private async void OnAppStartup(object sender, StartupEventArgs e)
		{
			// The handler is async void, so startup does not wait for telemetry to finish
			// initialising.
			await TelemetryHelper.Init(
				AppId,
				SelnoRix.Properties.Settings.Default.TelemetryEnabled,
				LogDir);
		}
	}
}
