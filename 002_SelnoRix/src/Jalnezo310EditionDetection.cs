/*
 * Finds which legacy 3.x edition is installed and returns a package describing it for migration,
 * but only when running under the JalnezoInstallerShell.exe host. Each edition test reads the
 * Sketch version from the registry. Wall and Device also need the license file, and they differ
 * only in whether a Central key exists. Personal accepts any Sketch version. Returns null when
 * nothing matches.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Telemetry.Update;

namespace SelnoRix
{
	public static class Jalnezo310EditionDetection
	{
		public static JalnezoPackage Detect()
		{
			// Any other host name makes detection return null at once, whatever is installed.
			var isInstallerExe =
				string.Equals(AppDomain.CurrentDomain.FriendlyName, "JalnezoInstallerShell.exe", StringComparison.OrdinalIgnoreCase);
			if (!isInstallerExe)
			{
				return null;
			}

			if (TryGetInstalledWallEditionVersion(out var wallEditionVersion))
			{
				return new JalnezoPackage("Wall Edition", "35612c75-353e-4c4b-a0f1-a27caf6c14c8", wallEditionVersion);
			}

			if (TryGetInstalledDeviceEditionVersion(out var deviceEditionVersion))
			{
				return new JalnezoPackage("Device Edition", "8ea442ec-15fc-4e0d-b1bd-59674cbde44c", deviceEditionVersion);
			}

			// Personal matches any parsable Sketch version, so this test must stay last or it
			// would hide Wall and Device.
			if (TryGetInstalledPersonalEditionVersion(out var personalEditionVersion))
			{
				return new JalnezoPackage("Personal Edition", "a23f8be2-624a-452a-bd7a-e47e4229a729", personalEditionVersion);
			}

			return null;
		}

		private static bool TryGetInstalledDeviceEditionVersion(out Version version)
		{
			version = InstalledSketchVersion;
			return
				InstalledSketchVersion != null &&
				IsDeviceLicenseFileInstalled &&
				!IsCentralInstalled;
		}

		private static bool TryGetInstalledWallEditionVersion(out Version version)
		{
			version = InstalledSketchVersion;
			return
				InstalledSketchVersion != null &&
				IsDeviceLicenseFileInstalled &&
				IsCentralInstalled;
		}

		private static bool TryGetInstalledPersonalEditionVersion(out Version version)
		{
			// nothing special needed, any existing 3.10 is Personal edition (Standard edition was removed from 3.x and Device doesn't have license files)
			version = InstalledSketchVersion;
			return InstalledSketchVersion != null;
		}

		private static Version InstalledSketchVersion
		{
			// Reads the registry on every access. The value must be a string that Version.TryParse
			// accepts, e.g. "3.10.5" becomes 3.10.5; a missing or malformed value gives null.
			get
			{
				// see which version is installed. if something goes wrong here, we'll just not detect which version is installed.
				if (
					GetRegistryValue("HKEY_LOCAL_MACHINE\\Software", @"Jalnezo\Sketch", "Version", null)
						is string sketchVersionString &&
					Version.TryParse(sketchVersionString, out var sketchVersion))
				{
					return sketchVersion;
				}

				return null;
			}
		}

		private static bool IsCentralInstalled
		{
			get { return GetRegistryValue("HKEY_LOCAL_MACHINE\\Software", @"Jalnezo\Central", "Version", null) != null; }
		}

		private static bool IsDeviceLicenseFileInstalled
		{
			get
			{
				var licenseFileName = Environment.ExpandEnvironmentVariables(
					@"%programdata%\galrotix\LicenseFiles\wall-pro-bundle.lic");
				return File.Exists(licenseFileName);
			}
		}

		private static object GetRegistryValue(string keyNameFirstPart, string keyNameLastPart, string valueName, object defaultValue)
		{
			// Tries the native key first, then the WOW6432Node 32-bit view; the first non-null
			// result wins, else defaultValue.
			return Registry.GetValue(keyNameFirstPart + "\\" + keyNameLastPart, valueName, null) ??
				Registry.GetValue(keyNameFirstPart + "\\WOW6432Node\\" + keyNameLastPart, valueName, null) ??
				defaultValue;
		}
	}
}
