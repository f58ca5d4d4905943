/*
 * Licenses a bundle of applications against one license file and decides how many screens the core
 * configuration allows. CanHandleApplication limits the class to five applications, and
 * TryFindLicenseFile looks for a fixed file name in the shared license folder. CheckLicense first
 * runs the silent CheckLicenseHidden, which tries screen-count modules from largest to smallest
 * and records the first that passes. Only if that fails does it read a variant from the registry
 * and hand it to CheckLicenseDefault for activation. Both paths enable wall and display mode
 * before any module is checked.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows;
using System.Diagnostics;
using GalroTix.Licensing;
using Config = Capture.Config;

namespace Licensing
{
    [Obfuscation(Exclude=false, Feature="preset(normal)")]
    internal class WallEditionLicense : LicenseProjectBase
    {
        /// <summary>
        /// Core configuration fetched once in the constructor. The checks report their outcome by
        /// writing IsPro and Screens into it rather than through their return values.
        /// </summary>
        private CoreLicenseConfiguration _coreConfig;

        static readonly string _productName = "galrotix CoCreation Suite";
        static readonly string _productNameUnlimited = "Jalnezo Device Edition";
        /// <summary>
        /// Applications this license covers. CanHandleApplication answers from this list alone.
        /// </summary>
        static readonly GalroTixApplications[] _licensedApplications = {
            GalroTixApplications.Core,
            GalroTixApplications.Brainstorm,
            GalroTixApplications.Sketch,
            GalroTixApplications.Write,
            GalroTixApplications.Capture
        };

        static readonly string _licenseFilename = "wall-pro-bundle.lic";

        /// <summary>
        /// Always returns the unlimited name, even when CheckLicense activates a legacy variant
        /// under a different product name.
        /// </summary>
        internal override string Name
        {
            get
            {
                return _productNameUnlimited;
            }
        }

        internal static string LicenseFilePath
        {
            get
            {
                return Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename);
            }
        }

        protected override bool TryFindLicenseFile(out string licenseFile)
        {
            // Assigned before the existence test so the out value is set on the false path too.
            licenseFile = "";
            if(File.Exists(LicenseFilePath))
            {
                licenseFile = LicenseFilePath;
                return true;
            }
            return false;
        }

        public WallEditionLicense(GalroTixConfig config)
            : base("<LICENSE_PROJECT_KEY>",
                  config)
        {
            _coreConfig = (CoreLicenseConfiguration)config.GetAppConfig(GalroTixApplications.Core);
            // Default dialog image. Plain concatenation assumes the base folder already ends with
            // a separator. CheckLicense may replace this with the legacy logo.
            _licenseDialogImage = GalroTixLicense.GlobalSettingsBaseFolder + "Device Edition" + Path.DirectorySeparatorChar + "logo.jpg";
        }

        public override bool CanHandleApplication(GalroTixApplications application)
        {
            return _licensedApplications.Contains(application);
        }

        protected override bool CheckLicense(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail)
        {
            // Passing true for demoIsFailure skips the registry fallback inside
            // CheckLicenseHidden, so only a full module match avoids activation.
            if (!CheckLicenseHidden(application, out isDemo, out serialNumber, out customerName, out customerEmail, true))
            {
                Trace.TraceInformation("Licensing: Software has not been activated yet. Starting activation process.");
                // Defaults to PROF99 when the registry value is missing or not a string. The text
                // after the fourth character becomes the screen count, so the variant must be four
                // characters followed by digits. For example, PROF04 gives "04" and Screens 4.
                string variant = GalroTixLicense.GetValueFromRegistry("core", "variant", "PROF99") as string ?? "PROF99";
                _coreConfig.IsPro = true;
                _coreConfig.Screens = Int32.Parse(variant.Substring(4));
                Config.EnableWallMode();
                Config.EnableDisplayMode();
                string productName = _productNameUnlimited;
                // Any other variant is treated as legacy. The name becomes the suite name plus a
                // two-digit screen suffix, so Screens 3 formats as ".03".
                if (variant != "PROF99")
                {
                    Trace.TraceWarning("Licensing: Using legacy license for {0}", variant);
                    productName = String.Format("{0}.{1:D2}", _productName, _coreConfig.Screens);
                    string licenseImage = GalroTixLicense.GlobalSettingsBaseFolder + "CoCreation Suite" + Path.DirectorySeparatorChar + "logo.jpg";
                    // Keeps the existing image unless the legacy logo file is present.
                    if (File.Exists(licenseImage))
                    {
                        _licenseDialogImage = licenseImage;
                    }
                }

                return CheckLicenseDefault(variant, productName, out serialNumber, out isDemo, out customerName, out customerEmail);
            }
            return true;
        }

        protected override bool CheckLicenseHidden(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail, bool demoIsFailure)
        {
            // Assigned first so every return path leaves the out parameter set.
            isDemo = false;

            // Pro, wall and display mode are switched on before any module is checked, and they
            // stay on even if all the checks fail.
            _coreConfig.IsPro = true;
            Config.EnableWallMode();
            Config.EnableDisplayMode();
            // Modules are tried from 99 screens down to 1, so the largest licensed count wins.
            // Each failing call overwrites the out values, and the next call replaces them.
            if (CheckLicenseModuleNoGui("PROF99", out serialNumber, out isDemo, out customerName, out customerEmail, true))
            {
                _coreConfig.Screens = 99;
                return true;
            }
            if (CheckLicenseModuleNoGui("PROF04", out serialNumber, out isDemo, out customerName, out customerEmail, true))
            {
                _coreConfig.Screens = 4;
                return true;
            }
            if (CheckLicenseModuleNoGui("PROF03", out serialNumber, out isDemo, out customerName, out customerEmail, true))
            {
                _coreConfig.Screens = 3;
                return true;
            }
            if (CheckLicenseModuleNoGui("PROF02", out serialNumber, out isDemo, out customerName, out customerEmail, true))
            {
                _coreConfig.Screens = 2;
                return true;
            }
            if (CheckLicenseModuleNoGui("PROF01", out serialNumber, out isDemo, out customerName, out customerEmail, true))
            {
                _coreConfig.Screens = 1;
                return true;
            }
            // Reached only when demos are allowed. The registry variant, defaulting to PROF02, is
            // checked with the final flag set to false, and its trailing digits set Screens.
            if (!demoIsFailure)
            {
                string variant = GalroTixLicense.GetValueFromRegistry("core", "variant", "PROF02") as string ?? "PROF02";
                if (CheckLicenseModuleNoGui(variant, out serialNumber, out isDemo, out customerName, out customerEmail, false))
                {
                    _coreConfig.IsPro = true;
                    _coreConfig.Screens = Int32.Parse(variant.Substring(4));
                    return true;
                }
            }
            // Resets the serial number and demo flag left by the last failing call before
            // reporting failure.
            serialNumber = "";
            isDemo = false;
            return false;
        }
    }
}
