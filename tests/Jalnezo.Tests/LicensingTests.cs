/*
 * Tests licensing while LicProtector is unavailable. The tests cover licence checks, edition
 * choice from licence files, window mode change events, the personal information consent in the
 * registry, licence settings XML, status-to-error mapping, and the app menu built from registry
 * entries. WithLicenceFile writes a placeholder licence file, creating the licence folder if
 * needed, and removes both afterwards. Registry values the tests write are deleted in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using Licensing;
using LicProtector;
using Microsoft.Win32;
using Xunit;

namespace Jalnezo.Tests
{
    public class LicensingTests
    {
        static void WithLicenceFile(string path, Action action)
        {
            // Checked before creating the folder, so only a folder this call made is deleted.
            var createdFolder = !Directory.Exists(GalroTixLicense.LicenseFolder);
            Directory.CreateDirectory(GalroTixLicense.LicenseFolder);
            File.WriteAllText(path, "licence");
            try
            {
                action();
            }
            finally
            {
                // File.Delete does nothing when the file is already gone, as it may be after the
                // settings test.
                File.Delete(path);
                if (createdFolder)
                    Directory.Delete(GalroTixLicense.LicenseFolder, true);
            }
        }

        /// <summary>
        /// A config built with all five arguments null.
        /// </summary>
        static GalroTixConfig NewConfig() => new GalroTixConfig(null, null, null, null, null);

        [Fact]
        public void CheckLicenseIsNeverOkWithoutLicProtector()
        {
            // Without any licence file, the check reports that no licence applies.
            Assert.Equal(CheckLicenseResults.NoLicenseApplicable, GalroTixLicense.CheckLicense(GalroTixApplications.Capture, true));
            WithLicenceFile(CaptureLicense.LicenseFilePath, () =>
            {
                // Record.Exception catches either an exception from CheckLicense or a failed
                // assert. The next line accepts only no exception or
                // PlatformNotSupportedException, so a licence file alone must never give OK.
                var result = Record.Exception(() => Assert.NotEqual(CheckLicenseResults.OK, GalroTixLicense.CheckLicense(GalroTixApplications.Capture, true)));
                Assert.True(result == null || result is PlatformNotSupportedException, result?.ToString());
            });
        }

        [Fact]
        public void EditionIsDeviceWithAnyDeviceLicenceFileElsePersonalWithDisplayMode()
        {
            var personal = NewConfig();
            // Without a device licence file the edition is Personal and display mode is on.
            Assert.Equal(EditionType.Personal, personal.Edition);
            Assert.True(personal.IsDisplayModeEnabled);
            WithLicenceFile(CoreLicense.LicenseFilePath, () =>
            {
                // A config built after the licence file exists gives Device edition, with display
                // mode off.
                var device = NewConfig();
                Assert.Equal(EditionType.Device, device.Edition);
                Assert.False(device.IsDisplayModeEnabled);
            });
        }

        [Fact]
        public void WindowModesChangeOnlyWhenTheyDiffer()
        {
            var config = NewConfig();
            var changes = 0;
            config.EnabledWindowModesChanged += (s, e) => changes++;
            // SetDefaults leaves Desktop as the only mode.
            config.SetDefaults();
            Assert.Equal(WindowModes.Desktop, config.EnabledWindowModes);
            config.EnableWallMode();
            // Repeating the call changes nothing and raises no event.
            config.EnableWallMode();
            Assert.True(config.IsWallModeEnabled);
            Assert.False(config.IsDisplayModeEnabled);
            config.EnableDisplayMode();
            Assert.Equal(WindowModes.Desktop | WindowModes.Wall | WindowModes.Display, config.EnabledWindowModes);
            // Three events: SetDefaults, the first EnableWallMode and EnableDisplayMode.
            Assert.Equal(3, changes);
        }

        [Fact]
        public void PersonalInformationConsentIsWrittenAndReadBack()
        {
            try
            {
                GalroTixLicense.SetPersonalInformationConsentInfo();
                // The text starts with "Date: " and later holds "; Software: testhost; Version: ";
                // the software name is the running test host.
                Assert.Matches("^Date: .*; Software: testhost; Version: ", GalroTixLicense.PersonalInformationConsentInfo);
            }
            finally
            {
                // The consent value is removed from the current user's key; key?. covers the case
                // where that key is absent.
                using (var key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Jalnezo", true))
                    key?.DeleteValue("GeneralDataPIIConsent", false);
            }
        }

        [Fact]
        public void LicenseSettingsRoundTripAndFallBackToEmpty()
        {
            // Joined without a separator, so LicenseFolder must already end in one.
            var file = GalroTixLicense.LicenseFolder + "settings.xml";
            WithLicenceFile(file, () =>
            {
                // WithLicenceFile supplies folder set-up and cleanup; its placeholder is deleted
                // at once so Load starts with no file.
                File.Delete(file);
                // With no file, Load still gives a settings object, just with a null Name.
                Assert.Null(LicenseSettings.Load().Name);
                var settings = new LicenseSettings { Name = "Ann", Email = "ann@example.org" };
                settings.SerialNumbers.Add("S-1");
                settings.SerialNumbers.Add("S-2");
                settings.Save();
                var loaded = LicenseSettings.Load();
                Assert.Equal(("Ann", "ann@example.org"), (loaded.Name, loaded.Email));
                Assert.Equal(new[] { "S-1", "S-2" }, loaded.SerialNumbers);
                // Invalid XML makes Load fall back to empty settings rather than throw.
                File.WriteAllText(file, "<broken");
                var broken = LicenseSettings.Load();
                Assert.Null(broken.Name);
                Assert.Empty(broken.SerialNumbers);
            });
        }

        [Fact]
        public void GetErrorTypeMapsLicProtectorStates()
        {
            var lic = new LicProtect();
            Assert.Equal(LicProtect.ErrorType.NoError, lic.GetErrorType(LPStatusEXE410.lpStatusOK));
            Assert.Equal(LicProtect.ErrorType.LicenseExpired, lic.GetErrorType(LPStatusEXE410.lpLicenceExpired));
            Assert.Equal(LicProtect.ErrorType.SysDateChanged, lic.GetErrorType(LPStatusEXE410.lpSysdateChanged));
            // A status with no error type of its own maps to NotDetermined.
            Assert.Equal(LicProtect.ErrorType.NotDetermined, lic.GetErrorType(LPStatusEXE410.lpUserCancel));
        }

        [Fact]
        public void AppMenuListsApplicationsWhoseInstallPathAndExeExist()
        {
            var dir = Path.Combine(Path.GetTempPath(), "jalnezo-apps-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // Only capture.exe exists; nothing for paper is in the folder.
            File.WriteAllText(Path.Combine(dir, "capture.exe"), "");
            // Both application keys point their Path value at the same folder.
            foreach (var app in new[] { "capture", "paper" })
                using (var key = Registry.LocalMachine.CreateSubKey(@"Software\galrotix\" + app))
                    key.SetValue("Path", dir);
            try
            {
                // ListAppMenuItems runs in a separate AppDomain named "apps", and its result comes
                // back as a string array; only Capture qualifies.
                Assert.Equal(new[] { "Capture" }, (string[])TestDomain.Run("apps", typeof(LicensingTests), nameof(ListAppMenuItems)));
            }
            finally
            {
                // false lets cleanup go on when a key is already gone.
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\galrotix\capture", false);
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\galrotix\paper", false);
                Directory.Delete(dir, true);
            }
        }

        static void ListAppMenuItems()
        {
            // The second item of each menu entry is handed back through the domain's data under
            // "result".
            AppDomain.CurrentDomain.SetData("result", GalroTixLicense.GetAppMenuItems().Select(item => item.Item2).ToArray());
        }
    }
}
