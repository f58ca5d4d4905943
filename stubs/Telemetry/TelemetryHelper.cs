// Stand-in for the telemetry service: nothing is sent, each event is only traced. The update check is a
// working replacement: it asks the installed package (PackageFactory.Current) for a newer version.
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Threading;
using InputFramework.MultiUserControls.Controls.Update;
using Telemetry.Update;

namespace Telemetry
{
    public class TelemetryHelper
    {
        public enum StartupMode
        {
            NoArgument
        }

        public static TelemetryHelper Instance { get; } = new TelemetryHelper();

        /// <summary>
        /// False: this build has no telemetry service to send to.
        /// </summary>
        public static bool IsTelemetryAvailable => false;

        public static Task Init(Config.Ids appId, bool telemetryEnabled, string logDir)
        {
            Trace.TraceInformation($"Telemetry for {appId} is not sent (enabled: {telemetryEnabled}, log folder: {logDir})");
            return Task.CompletedTask;
        }

        public void TrackStartup(StartupMode mode)
        {
            Trace.TraceInformation($"Telemetry: startup ({mode})");
        }

        public void TrackApplicationRunTime()
        {
            Trace.TraceInformation("Telemetry: application run time");
        }

        /// <summary>
        /// Fills the view model with the newer version of the installed package, if there is one.
        /// </summary>
        /// <returns><c>True</c> when a newer version is on offer.</returns>
        public async Task<bool> CheckForUpdatesAsync(Dispatcher dispatcher, UpdateWindowViewModel viewModel, bool allowPostpone, bool throwOnError)
        {
            var package = PackageFactory.Current;
            var version = package == null ? null : await package.CheckUpdateAvailableAsync(throwOnError);
            if (version == null)
            {
                Trace.TraceInformation("No update on offer");
                return false;
            }

            dispatcher.Invoke(() =>
            {
                viewModel.Title = version.Title;
                viewModel.AllowPostpone = allowPostpone;
            });
            return true;
        }
    }
}
