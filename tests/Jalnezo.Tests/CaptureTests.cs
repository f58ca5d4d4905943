/*
 * Tests two capture view models against shared, long-lived state. The first test fills the
 * CaptureVM singleton's input list and current input, then empties both in finally. The second
 * changes user settings, a library config file and the licence's enabled window modes through
 * OptionsViewModel. It records each of these beforehand and puts them back in finally, and it
 * deletes only the folders its run caused to appear.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Capture.AppMenu;
using Capture.Properties;
using Capture.ViewModel;
using InputFramework.MultiUserControls.Utilities;
using Licensing;
using Xunit;

namespace Jalnezo.Tests
{
    public class CaptureTests
    {
        /// <summary>
        /// Under Mono CaptureVM lists no inputs: InitializeInputs names BasicCaptureControl, a WPF control, and Mono has no
        /// PresentationFramework, so the device pairing cannot run here and the inputs are given to the list itself.
        /// </summary>
        [Fact]
        public void InputsAreWalkedInOrderAndTheWalkStopsAtTheEnds()
        {
            var capture = CaptureVM.Instance;
            // Three distinct instances with indexes 0, 1 and 2; the asserts compare by reference,
            // so each entry must be its own object.
            var inputs = new[] { new NativeVisionRgbInputViewModel(0), new NativeVisionRgbInputViewModel(1), new NativeVisionRgbInputViewModel(2) };
            try
            {
                Array.ForEach(inputs, capture.Inputs.Add);
                // From input 1, NextInput gives input 2. PreviousInput then still gives input 0,
                // so the test expects neither call to move CurrentInput.
                capture.CurrentInput = inputs[1];
                Assert.Same(inputs[2], capture.NextInput());
                Assert.Same(inputs[0], capture.PreviousInput());
                capture.CurrentInput = inputs[2];
                // The walk does not wrap round: past the last input NextInput gives null, and
                // before the first PreviousInput gives null.
                Assert.Null(capture.NextInput());
                capture.CurrentInput = inputs[0];
                Assert.Null(capture.PreviousInput());
            }
            finally
            {
                // The current input is cleared before the list, so the singleton is left empty for
                // any later test in the same process.
                capture.CurrentInput = null;
                capture.Inputs.Clear();
            }
        }

        [Fact]
        public void OptionsSaveTelemetryResetToDefaultsAndAllowTheWallWindowOnlyByLicence()
        {
            var localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // user.config lives under a folder named after the entry assembly's company, which in
            // a test run is the test host's.
            var company = Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyCompanyAttribute>().Company;
            // The folders of user.config (under the test host's company) and of LibConfig.txt: removed afterwards when new.
            var newFolders = new[] { Path.Combine(localData, company), Path.Combine(localData, "galrotix") }.Where(f => !Directory.Exists(f)).ToList();
            var libConfigFile = Path.Combine(localData, "galrotix", "LibConfig.txt");
            // null records that no LibConfig.txt existed, so finally deletes the file instead of
            // writing old text back.
            var libConfigText = File.Exists(libConfigFile) ? File.ReadAllText(libConfigFile) : null;
            // The starting window modes and wall window setting: the first is restored in finally,
            // the second is the value later flips are compared against.
            var modes = GalroTixLicense.Config.EnabledWindowModes;
            var wallWindow = LibConfig.Instance.UseWallWindow;
            var options = new OptionsViewModel(false);
            var changed = new List<string>();
            // Every raised property name is kept, so the test can later check that
            // CanUseWallWindow was announced.
            options.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            try
            {
                options.IsTelemetryEnabled = false;
                // Reload rereads stored settings, so the false seen next proves the property wrote
                // through to disk, not just to memory.
                Settings.Default.Reload();
                Assert.False(Settings.Default.TelemetryEnabled);

                // ResetToDefault is a command whose action CoreTests.Run calls directly. After it,
                // telemetry is back on and the upgrade flag is off.
                CoreTests.Run(options.ResetToDefault);
                Assert.True(options.IsTelemetryEnabled);
                Assert.False(Settings.Default.INTERNAL_UpgradeRequired);

                // With only Desktop licensed, the request to flip the wall window is refused:
                // CanUseWallWindow is false and LibConfig keeps its old value.
                GalroTixLicense.Config.EnabledWindowModes = WindowModes.Desktop;
                options.UseWallWindow = !wallWindow;
                Assert.False(options.CanUseWallWindow);
                Assert.Equal(wallWindow, LibConfig.Instance.UseWallWindow);

                // Cleared so the check below sees only notifications raised by EnableWallMode.
                changed.Clear();
                GalroTixLicense.Config.EnableWallMode();
                Assert.Contains(nameof(OptionsViewModel.CanUseWallWindow), changed);
                // Once wall mode is licensed, the same request reaches LibConfig.
                options.UseWallWindow = !wallWindow;
                Assert.Equal(!wallWindow, LibConfig.Instance.UseWallWindow);
            }
            finally
            {
                GalroTixLicense.Config.EnabledWindowModes = modes;
                // Reset puts every setting back to its default, undoing the telemetry and reset
                // steps above.
                Settings.Default.Reset();
                if (libConfigText != null)
                {
                    File.WriteAllText(libConfigFile, libConfigText);
                }
                else if (File.Exists(libConfigFile))
                {
                    File.Delete(libConfigFile);
                }

                // Only folders that were absent before the test and exist now are removed, with
                // their contents.
                newFolders.Where(Directory.Exists).ToList().ForEach(f => Directory.Delete(f, true));
            }
        }
    }
}
