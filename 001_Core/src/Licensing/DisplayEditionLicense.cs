/*
 * Licenses a four-application bundle, Capture included, under one module and product name, reading
 * a license file with a fixed name in the shared license folder. The dialog check and the silent
 * check are alike apart from the dialog. Each one first switches the shared configuration into
 * display mode and then runs the license check. CanHandleApplication limits the bundle to the
 * listed applications, and neither check uses the application argument.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using InputFramework.MultiUserControls.Utilities;

namespace Licensing
{
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class DisplayEditionLicense : LicenseProjectBase
    {
        internal override string Name => _productName;
        /// <summary>
        /// Built on each read from the license folder and this class's own file name, which differs
        /// from the other bundle's, so both license files can sit in the same folder.
        /// </summary>
        internal static string LicenseFilePath => Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);

        /// <summary>
        /// Unlike the three-application list in DesktopBundleLicense, this list includes Capture; a
        /// linear Contains over it decides CanHandleApplication.
        /// </summary>
        private static readonly GalroTixApplications[] _licensedApplications = new GalroTixApplications[]
        {
            GalroTixApplications.Brainstorm,
            GalroTixApplications.Sketch,
            GalroTixApplications.Write,
            GalroTixApplications.Capture
        };
        private static readonly string _productName = "Jalnezo Display Edition";
        private static readonly string _licenseFilename = "lfd-bundle.lic";
        /// <summary>
        /// Module identifier used by both the dialog check and the silent check.
        /// </summary>
        private static readonly string _mainModule = "LFD";

        public DisplayEditionLicense(GalroTixConfig config) :
             base("USwixkx2OFKN8NenfzkepKDld8+1MYwc+LgquTN/4WUHSV8wrDp7AOTqg0/7hMv+4ZxxPHt9sdd3ZcPKQ0DJJDuRnF/OF07A1JmxGoDYChWkrYOgp4hNRcsaDoqm/S1LFCH/7jbMeRuxGKY4aVZtSu7XDb+TvCuV11a/cb4jtaz+TgnLBdNg4DrxM/WvHCLsL5pzssTNzu+q3Bi7sstKUdcaD8gxqP9PSKWreVk5P34fGRJ233lBk0j75QHb3IrCoQ8c9flqUAC/8o7nfZ74tEpN+sLWbTLMTztu+mdEpYGkfzQH7tfFxP3kNolqliQ9xhckj07d+uVZpk5bslNzhA/QKBqXjJ/rdLv+P2gAjyWafl8kiJIBYdu5lHRzh/0W5231DhKQvu0oAPzCy6fpJsokAYKReYgMRfrq9VqKpw3iVIRTyXea+awcpnlTAWqK/BPy3UKtDxqaNAuMkb+XMEJNDYehHiG9Mpo29Ujvz5Ps9m2u8nCG1Hj77bBsqD8F1ZRrCLhkV/xucgX8yqM8uByv3/CmcPvyXF+Z8guReX75ORyzDzHBiUh/z60ZXA0BKLKzDlIbB9ZbJDV+RcStz4ifvFv0KrkVc7EdT7wbKMbOsernv8J3sXrvsCcy22qt/QSle30UPGARQmguagiS4r86h5o0DxVpwJdLukpxIKfOdHyoqCckk1tkRXfYFetpuudhgYlhRcjcKj0ExucBd8GppEK13sqoSF0KsYPj1xLqUGQTE0Lhpj2LjLNPLGhcsSztb0kl+srn3tUjOkLfhybzOT5G9Fm3x/u+zxapzGAo+Ig54Onla2bdHoEISwLk0cgXMbz7QJYzeE/iXrD0hw3uxr02RTK2eUOrMjRL7K4cDvy8g7cpqcNQ5RXDwKU8dCt6CmXDrBuvuSG05idKX7C80AVCBK7xWyErr1zz3QZ9r5ZBdsX2IVBLFLfNG3t5tmUpn697x0/PykywOQsYwOvor+RV7TPHmxbZp1CagOzkP12Y8Dz1ifHyOtS/fbl9sMZQdzu4f6DFrc4iTn54VQr+jMmk2vpcDo9Vd5vOYl9gX+UZV+Pj6oSrV30mFVrcITrYSNx3XRG7dWc0mQ8sH+/x4VeNfqhAbcJg6UuUM0HIQuMq9UuSl+sUF6Iopm5xHHDw/3ndE03fQdkWS9N/XcGhaINWUAAzUiVejKQ/ePhm8FaZ5T+m/3LUyb45n7KljxkGR+Ts95dOWoMUyd/3jjqlkp6CGYo4YAzZLy6G4D/ooqcHAtc/6yFTXpN3+T3s/5bmtM/BAZ1OfXdRdNrQw0x3VAwWS4PNjOn444/blsSi3sGs+xV/+eInFtEHzIoXYp0swhpfu2mZ1vAneRhCp1d+o6QBhhzDX/ADWDbxxgRA/k+ZvUl7vFrZxDRgaG1E5l9R3qY8d2wwdqLgjbbcvGuOjCxR4quS1/B7VEKKUBVvaWpHxUD2Ugm0e3N4Th9KZhORINvlcLPvcQwvDaIzECLo8EWPVhCkYRwU83TrX95RGURVEcCmEzeL/9Sh6EIngxTnR59aR/Yx3wVpKIMwVlFNq0QZ458fDiN1QNZqtnjFOUwbVT7OdjpUGqZ9VZLf9HPxgne/fguf8InkpU6Uf+/edIyAybOq6CZJvt62cUHsOUSQ0VgjJnz2xvhs2ngDO4DzyCfa6rywWytAG9meTRl1VfEmAZWi6kFCn/UzG60rOPlTw1JepQitpr3ZGLV/wyflDi3vE4IeMQVKWKlgZIXoN2/FO8TGsZL7mzuAH10OyRLCb2KOMVTnYC3H9f/aeJjxN6nWzyoS8vqoVY8iDc9f4IdKBnCzvA21MW0f1e9NBtAPkUjyGiVpuFIpVGGh8LYqAB7ATlTlTP5ci4N6AImD03tLk3xN+zqGXJGMMVnD60FqOLhqE1s7/qqQ8S7VQ8yI1xeO58A6amD/1NYC7smgRn35nO/IuesKdnGAO+Ff/xY7R3cSiBYpi/aYZqJS8NEiLFn/4o50+bKuFibryqiTrpGkuWLlnmTBeNqHWoQi7al4Qmt/4uZPSDAdLzd+1kG9uUxo8JAYtB3hMxegHNhboyGtcj/LKErpve3f02udD4X3QfMS5qxoItvl1k+5X4lS7tpgYDlWAQlc600KmgdyLIR97LNQM2/z5sFnMvkvZOVf3jKCZi9JWTqE3zijFvr8S/eIJ8yKlshRQYWQC9q7zkrvF9ufIjyo2gmkYq6JleD6oF5hTtoRqOr+xGgGZSFysbbWzXMXbH44d9eDn6RnPDvfPbQYJtXixpH9svyg4fiPeGX1CIPoK7Jdk3ZTmqverHCoHFA0w2WjJ0nu54sGQiAHnHwY7fGXMp5vugQDc69QheWx8OCI/qC3vcUBCrARdEiJo85veo1Q0yZXfA==", config)
        {
            // No separator is added after GlobalSettingsBaseFolder, so that value needs a trailing
            // separator for the path to point at the logo inside the display edition folder.
            _licenseDialogImage = $"{GalroTixLicense.GlobalSettingsBaseFolder}display edition{Path.DirectorySeparatorChar}logo.jpg";
        }

        protected override bool TryFindLicenseFile(out string licenseFile)
        {
            // licenseFile must be assigned on every path, so it starts empty and is set only when
            // the file exists.
            licenseFile = "";
            if (File.Exists(LicenseFilePath))
            {
                licenseFile = LicenseFilePath;
                return true;
            }

            return false;
        }

        public override bool CanHandleApplication(GalroTixApplications application) => _licensedApplications.Contains(application);

        /// <summary>
        /// Display mode is enabled before CheckLicenseDefault runs and regardless of its outcome,
        /// so a failed check still leaves the configuration in display mode.
        /// </summary>
        protected override bool CheckLicense(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail)
        {
            Config.EnableDisplayMode();
            return CheckLicenseDefault(_mainModule,
                _productName,
                out serialNumber,
                out isDemo,
                out customerName,
                out customerEmail
            );
        }
        /// <summary>
        /// The silent path enables display mode too, so either route leaves Config in display mode;
        /// demoIsFailure is forwarded unchanged.
        /// </summary>
        protected override bool CheckLicenseHidden(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure)
        {
            Config.EnableDisplayMode();
            return CheckLicenseModuleNoGui(
                _mainModule,
                out serialNumber,
                out isDemo,
                out customerName,
                out customerEmail,
                demoIsFailure
            );
        }
    }
}
