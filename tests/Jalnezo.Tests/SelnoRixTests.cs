// Tests of the updater SelnoRix: one update run per job through MainViewModel.StartAsync, against a
// package.config beside the test output and an update folder (update test mode) in a temp folder; the
// installers and the relaunched program are tiny emitted programs that leave a marker file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using SelnoRix;
using Telemetry.Update;
using Xunit;

namespace Jalnezo.Tests
{
    public class SelnoRixTests : IDisposable
    {
        /// <summary>
        /// Registry paths under HKLM: update settings, plus version values read by the legacy
        /// edition test.
        /// </summary>
        private const string UpdateKey = @"Software\Jalnezo\Update";
        private const string SketchKey = @"Software\Jalnezo\Sketch";
        private const string CentralKey = @"Software\Jalnezo\Central";

        // PackageFactory reads it from the parent folder of the folder that holds Telemetry.dll.
        private static readonly string PackageConfig = Path.Combine(
            Path.GetDirectoryName(Path.GetDirectoryName(typeof(PackageFactory).Assembly.Location)), "package.config");

        /// <summary>
        /// A fresh random temp folder per test instance. It serves as update source, marker folder
        /// and, in one test, program data.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// Kept so Dispose can restore programdata after the legacy edition test redirects it.
        /// </summary>
        private readonly string _programData = Environment.GetEnvironmentVariable("programdata");

        public void Dispose()
        {
            File.Delete(PackageConfig);
            // SetValue with null deletes each value, and a value that is missing is ignored.
            SetValue(UpdateKey, "IsUpdateTest", null);
            SetValue(UpdateKey, "UpdateFolder", null);
            SetValue(SketchKey, "Version", null);
            SetValue(CentralKey, "Version", null);
            Environment.SetEnvironmentVariable("programdata", _programData);
            // Deleted last, after the settings pointing into it are gone.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task WithoutPackageConfigTheUpdaterAsksForAManualUpdate()
        {
            var model = new MainViewModel();
            var canClose = new List<bool>();
            // Every CanClose change is recorded; the expected false then true means the window
            // cannot close while the run is busy and can afterwards.
            model.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MainViewModel.CanClose)) canClose.Add(model.CanClose); };

            await model.StartAsync();

            Assert.Equal("Cannot find update configuration. Please try to update manually.", model.Message);
            Assert.True(model.DoNotCloseAutomatically);
            Assert.Equal(new[] { false, true }, canClose);
        }

        [Fact]
        public async Task NewestVersionIsInstalledAndTheProgramRelaunched()
        {
            // Installed 1.0 against a folder holding 1.5 and 2.0, whose installers succeed.
            var (model, messages) = await UpdateAsync("1.0", 0);

            Assert.Contains("Downloading", messages);
            Assert.Contains("Installing updates...", messages);
            Assert.Equal("Restarting updated application...", model.Message);
            Assert.False(model.DoNotCloseAutomatically);
            Assert.True(File.Exists(Path.Combine(_folder, "installed-2.0")));
            // Only the newest version is installed; 1.5 is skipped.
            Assert.False(File.Exists(Path.Combine(_folder, "installed-1.5")));
            // The relaunch runs on its own after StartAsync returns, so the test waits up to 5 s
            // for its marker.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(_folder, "restarted")), 5000));
        }

        [Fact]
        public async Task WithoutNewerVersionNoUpdateIsFound()
        {
            // The installed version equals the newest version, so there is nothing newer to
            // install.
            var (model, _) = await UpdateAsync("2.0", 0);

            Assert.Equal("No update found. Exiting...", model.Message);
            Assert.False(File.Exists(Path.Combine(_folder, "installed-2.0")));
        }

        [Fact]
        public async Task FailingInstallerKeepsTheWindowOpenWithoutRelaunch()
        {
            // Installers exit with 1, which the installer runner turns into an exception.
            var (model, _) = await UpdateAsync("1.0", 1);

            Assert.Equal("Test 2.0 failed to update.", model.Message);
            Assert.True(model.DoNotCloseAutomatically);
            // The installer itself ran, leaving its marker before it exited with the failing code.
            Assert.True(File.Exists(Path.Combine(_folder, "installed-2.0")));
            Assert.False(File.Exists(Path.Combine(_folder, "restarted")));
        }

        [Fact]
        public void LegacyEditionIsDetectedOnlyInTheInstallerShell()
        {
            // Redirected so that the expanded licence path falls inside the temp folder.
            Environment.SetEnvironmentVariable("programdata", _folder);
            var licenseFile = Environment.ExpandEnvironmentVariables(@"%programdata%\galrotix\LicenseFiles\wall-pro-bundle.lic");
            Directory.CreateDirectory(Path.GetDirectoryName(licenseFile));

            // With nothing installed, no edition is found.
            Assert.Null(DetectInInstallerShell());
            SetValue(SketchKey, "Version", "3.10.5");
            // A version under the Sketch key gives Personal, adding the licence file gives Device,
            // and adding a Central version gives Wall.
            Assert.Equal("Personal Edition", DetectInInstallerShell());
            File.WriteAllText(licenseFile, "");
            Assert.Equal("Device Edition", DetectInInstallerShell());
            SetValue(CentralKey, "Version", "3.10.5");
            Assert.Equal("Wall Edition", DetectInInstallerShell());
            // In the test's own domain, not named as the installer shell, Detect gives null even
            // with all of these set.
            Assert.Null(Jalnezo310EditionDetection.Detect());
        }

        /// <summary>
        /// Runs an update of package "test" (installed version given) from an update folder holding 1.5
        /// and 2.0, whose installers exit with the given code; the restart path is an existing program.
        /// </summary>
        private async Task<(MainViewModel Model, List<string> Messages)> UpdateAsync(string installedVersion, int exitCode)
        {
            // package.config names the package "Test", with id "test" and the installed version.
            File.WriteAllText(PackageConfig, $"<package name=\"Test\" id=\"test\" version=\"{installedVersion}\" />");
            // Update test mode makes PackageUpdateService read from the local folder instead of
            // the web address.
            SetValue(UpdateKey, "IsUpdateTest", 1);
            SetValue(UpdateKey, "UpdateFolder", _folder);
            foreach (var version in new[] { "1.5", "2.0" })
            {
                // Builds the source layout folder/test/version/setup.exe for both versions.
                EmitProgram(Path.Combine(_folder, "test", version, "setup.exe"), exitCode, "installed-" + version);
            }

            // The relaunched program sits in the folder root, outside the "test" folder, so it is
            // never listed as a version.
            EmitProgram(Path.Combine(_folder, "app.exe"), 0, "restarted");
            // AskToContinueFunc answers every question with false, so the run never waits on a
            // user.
            var model = new MainViewModel { AskToContinueFunc = _ => false, RestartApplicationPath = Path.Combine(_folder, "app.exe") };
            var messages = new List<string>();
            model.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(MainViewModel.Message)) messages.Add(model.Message); };
            await model.StartAsync();
            return (model, messages);
        }

        /// <summary>
        /// Writes a program that creates the marker file in the test folder and exits with the code.
        /// </summary>
        private void EmitProgram(string path, int exitCode, string marker)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var name = new AssemblyName(Path.GetFileNameWithoutExtension(path));
            // Save access lets the assembly be written to disk in the installer's own folder.
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
            // Naming the module file after the exe makes Save write a single-file program.
            var type = assembly.DefineDynamicModule(name.Name, Path.GetFileName(path)).DefineType("Program");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(int), Type.EmptyTypes);
            var il = main.GetILGenerator();
            il.Emit(OpCodes.Ldstr, Path.Combine(_folder, marker));
            il.Emit(OpCodes.Ldstr, "");
            // The emitted Main calls File.WriteAllText(markerPath, "") to leave an empty marker.
            il.Emit(OpCodes.Call, typeof(File).GetMethod(nameof(File.WriteAllText), new[] { typeof(string), typeof(string) }));
            // exitCode is Main's return value, which becomes the process exit code.
            il.Emit(OpCodes.Ldc_I4, exitCode);
            il.Emit(OpCodes.Ret);
            // The type must be finished before the entry point is set and the assembly saved.
            type.CreateType();
            assembly.SetEntryPoint(main, PEFileKinds.ConsoleApplication);
            assembly.Save(Path.GetFileName(path));
        }

        /// <summary>
        /// Detection in a fresh AppDomain named as the installer shell (fresh, so it reads the registry anew).
        /// </summary>
        private static string DetectInInstallerShell()
        {
            // The domain's name matters, since detection is expected to happen only under the
            // installer shell's name.
            return (string)TestDomain.Run("JalnezoInstallerShell.exe", typeof(SelnoRixTests), nameof(DetectInCurrentDomain));
        }

        private static void DetectInCurrentDomain()
        {
            // The detected edition's name, or null when there is none.
            AppDomain.CurrentDomain.SetData("result", Jalnezo310EditionDetection.Detect()?.Name);
        }

        /// <summary>
        /// Sets a value under HKLM, or removes it when value is null.
        /// </summary>
        private static void SetValue(string key, string name, object value)
        {
            // CreateSubKey opens the key, or creates it when it does not exist.
            using (var subKey = Registry.LocalMachine.CreateSubKey(key))
            {
                if (value == null)
                {
                    // false makes removing a value that is missing a no-op.
                    subKey.DeleteValue(name, false);
                }
                else
                {
                    subKey.SetValue(name, value);
                }

                // Flush writes the change to the registry at once, before other domains or
                // launched programs read it.
                subKey.Flush();
            }
        }
    }
}
