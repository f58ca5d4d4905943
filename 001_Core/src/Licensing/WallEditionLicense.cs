/*
 * Decides whether the wall edition is licensed and, as a side effect, configures the shared core
 * configuration. It always turns on pro, wall and display modes, then sets the screen count from
 * whichever licence variant validates. CheckLicense first tries the silent checks in
 * CheckLicenseHidden. Only if those fail does it fall back to a variant read from the registry,
 * swapping the dialog image for legacy variants, and then the default check flow. The licence file
 * is looked up under a fixed name in the licence folder.
 */
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Controls;

namespace Licensing
{
	[Obfuscation(Exclude = false, Feature = "preset(normal)")]
	internal class WallEditionLicense : LicenseProjectBase
	{
		private static readonly string _licenseFilename = "wall-pro-bundle.lic";

		private static readonly GalroTixApplications[] _licensedApplications = new[] {
			GalroTixApplications.Core,
			GalroTixApplications.Brainstorm,
			GalroTixApplications.Sketch,
			GalroTixApplications.Write,
			GalroTixApplications.Capture
		};

		private static readonly string _productName = "galrotix CoCreation Suite";
		private static readonly string _productNameUnlimited = "Jalnezo Device Edition";

		private CoreLicenseConfiguration _coreConfig;
		internal override string Name { get { return _productNameUnlimited; } }


		public WallEditionLicense(GalroTixConfig config) : base(@"LICENSE_KEY_PLACEHOLDER", config)
		{
			// The cast throws InvalidCastException if the Core app config is of another type; this
			// cached reference is the object both checks change.
			_coreConfig = (CoreLicenseConfiguration)config.GetAppConfig(GalroTixApplications.Core);
			_licenseDialogImage = GalroTixLicense.GlobalSettingsBaseFolder + "Device Edition" + Path.DirectorySeparatorChar + "logo.jpg";
		}

		internal static string LicenseFilePath
		{
			get { return Path.Combine(GalroTixLicense.LicenseFolder, _licenseFilename); }
		}

		/// <summary>
		/// Sets licenseFile to an empty string before the existence check, so callers never receive
		/// null when this returns false.
		/// </summary>
		protected override bool TryFindLicenseFile(out string licenseFile)
		{
			licenseFile = "";
			if (File.Exists(LicenseFilePath))
			{
				licenseFile = LicenseFilePath;
				return true;
			}
			return false;
		}

		public override bool CanHandleApplication(GalroTixApplications application)
		{
			return _licensedApplications.Contains(application);
		}

		protected override bool CheckLicense(GalroTixApplications application, out bool isDemo, out string serialNumber, out string customerName, out string customerEmail)
		{
			if (!CheckLicenseHidden(application, out isDemo, out serialNumber, out customerName, out customerEmail, true))
			{
				Trace.TraceInformation("Licensing: Software has not been activated yet. Starting activation process.");
				string legacyVariant = GalroTixLicense.GetValueFromRegistry("core", "variant", "PROF99") as string ?? "PROF99";

				_coreConfig.IsPro = true;
				// Substring(4) drops the four-letter prefix, so the default "PROF99" yields 99 and
				// "PROF02" yields 2.
				_coreConfig.Screens = int.Parse(legacyVariant.Substring(4));
				Config.EnableWallMode();
				Config.EnableDisplayMode();

				string variant = _productNameUnlimited;
				if (legacyVariant != "PROF99")
				{
					Trace.TraceWarning("Licensing: Using legacy license for {0}", legacyVariant);
					// D2 pads the screen count to two digits, so a legacy "PROF04" gives the
					// product name followed by ".04".
					variant = string.Format("{0}.{1:D2}", _productName, _coreConfig.Screens);
					string customLicensePath = GalroTixLicense.GlobalSettingsBaseFolder + "CoCreation Suite" + Path.DirectorySeparatorChar + "logo.jpg";
					if (File.Exists(customLicensePath))
					{
						_licenseDialogImage = customLicensePath;
					}
				}
				return CheckLicenseDefault(legacyVariant, variant, out serialNumber, out isDemo, out customerName, out customerEmail);
			}
			return true;
		}

		protected override bool CheckLicenseHidden(
		   GalroTixApplications application,
		   out bool isDemo,
		   out string serialNumber,
		   out string customerName,
		   out string customerEmail,
		   bool demoIsFailure)
		{
			isDemo = false;

			_coreConfig.IsPro = true; // This is a pro version by default.

			Config.EnableWallMode();
			Config.EnableDisplayMode();

			// Variants are tried from the highest screen count down and the first that validates
			// wins, so a machine holding several valid variants gets the largest count.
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

			// Reached only when demoIsFailure is false, which CheckLicense in this class never
			// passes; this fallback defaults to "PROF02", not the "PROF99" that CheckLicense uses.
			if (!demoIsFailure)
			{
				string legacyVariant = GalroTixLicense.GetValueFromRegistry("core", "variant", "PROF02") as string ?? "PROF02";
				if (CheckLicenseModuleNoGui(legacyVariant, out serialNumber, out isDemo, out customerName, out customerEmail, false))
				{
					_coreConfig.IsPro = true;
					_coreConfig.Screens = int.Parse(legacyVariant.Substring(4));
					return true;
				}
			}

			// Clears the serial number and demo flag left by the last failed attempt before
			// reporting failure.
			serialNumber = "";
			isDemo = false;
			return false;
		}
	}
}
