/*
 * Holds licence-related configuration: which window modes are enabled, which edition applies, and
 * one application config per application kind. The constructor stores the five application
 * configs, may enable all three window modes, then derives the edition from which licence files
 * exist and enables Display mode for Personal. Every mode change goes through one property setter,
 * which raises EnabledWindowModesChanged only when the flags differ.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Licensing
{
    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class GalroTixConfig
    {
        public EditionType Edition { get; private set; }

        public event EventHandler EnabledWindowModesChanged;

        private WindowModes _enabledWindowModes;
        public WindowModes EnabledWindowModes
        {
            get => _enabledWindowModes;
            set
            {
                // Equal values raise no event, so repeated EnableWallMode or EnableDisplayMode
                // calls notify subscribers at most once.
                if (_enabledWindowModes != value)
                {
                    _enabledWindowModes = value;
                    EnabledWindowModesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// With Desktop | Display enabled, IsWallModeEnabled is false and IsDisplayModeEnabled is
        /// true.
        /// </summary>
        public bool IsWallModeEnabled => EnabledWindowModes.HasFlag(WindowModes.Wall);
        public bool IsDisplayModeEnabled => EnabledWindowModes.HasFlag(WindowModes.Display);

        private readonly Dictionary<GalroTixApplications, GalroTixAppConfig> _appConfigs = new Dictionary<GalroTixApplications, GalroTixAppConfig>();

        public GalroTixConfig(GalroTixAppConfig coreConfig, GalroTixAppConfig sketchboardConfig, GalroTixAppConfig pinboardConfig, GalroTixAppConfig paperConfig, GalroTixAppConfig captureConfig)
        {
            _appConfigs[GalroTixApplications.Core] = coreConfig;
            _appConfigs[GalroTixApplications.Sketch] = sketchboardConfig;
            _appConfigs[GalroTixApplications.Brainstorm] = pinboardConfig;
            _appConfigs[GalroTixApplications.Write] = paperConfig;
            _appConfigs[GalroTixApplications.Capture] = captureConfig;

            // No handler can be subscribed while the constructor runs, so mode changes made here
            // raise the event to nobody.
            if (!GalroTixLicense.IsObfuscatedAndLocked)
            {
                //ptl modes (wall and display) are enabled by default
                EnabledWindowModes = WindowModes.Desktop | WindowModes.Wall | WindowModes.Display;
            }

            // If reading the edition throws, Edition keeps its default value and this block
            // enables no Display mode.
            try
            {
                Edition = GetEditionType();
                if (Edition == EditionType.Personal)
                {
                    EnableDisplayMode();
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Failed to retrieve edition from registry " + e.Message);
            }
        }

        private EditionType GetEditionType()
        {
            // Any per-application, Display or Wall licence file makes the edition Device;
            // otherwise the result is Personal whether or not the desktop bundle file exists.
            if (File.Exists(SketchLicense.LicenseFilePath) ||
                File.Exists(BrainstormLicense.LicenseFilePath) ||
                File.Exists(WriteLicense.LicenseFilePath) ||
                File.Exists(CaptureLicense.LicenseFilePath) ||
                File.Exists(CoreLicense.LicenseFilePath) ||
                File.Exists(DisplayEditionLicense.LicenseFilePath) ||
                File.Exists(WallEditionLicense.LicenseFilePath))
            {
                return EditionType.Device;
            }

            if (File.Exists(DesktopBundleLicense.LicenseFilePath))
            {
                return EditionType.Personal;
            }
            return EditionType.Personal;
        }

        public void EnableWallMode()
        {
            EnabledWindowModes |= WindowModes.Wall;
        }

        public void EnableDisplayMode()
        {
            EnabledWindowModes |= WindowModes.Display;
        }

        public GalroTixAppConfig GetAppConfig(GalroTixApplications app)
        {
            // Throws KeyNotFoundException for an application other than the five the constructor
            // stores; an entry is null if null was passed in.
            return _appConfigs[app];
        }

        /// <summary>
        /// Narrows the modes to Desktop alone, clearing Wall and Display, and raises the change
        /// event if either was set.
        /// </summary>
        internal void SetDefaults()
        {
            EnabledWindowModes = WindowModes.Desktop;
        }
    }

    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class GalroTixAppConfig
    {
        public GalroTixApplications App { get; private set; }
        public string ExeFile { get; private set; }
        public string Title { get; private set; }

        public bool IsInstalled => ExeFile != null;

        public GalroTixAppConfig(GalroTixApplications application, string title, string exePath)
        {
            App = application;
            ExeFile = !String.IsNullOrWhiteSpace(exePath) ? GetFullPath(exePath) : null;
            Title = title;
        }

        /// <summary>
        /// Relative paths are resolved against the executing assembly's folder and returned only if
        /// the file exists, so "..\x.exe" from C:\App\bin gives C:\App\x.exe or null; rooted paths
        /// come back unchanged and unchecked.
        /// </summary>
        protected internal static string GetFullPath(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                string assemblyPath = Path.GetFullPath(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + path);
                if (File.Exists(assemblyPath))
                {
                    return assemblyPath;
                }
                return null;
            }
            return path;
        }
    }

    [Obfuscation(Exclude = false, Feature = "preset(normal)")]
    internal class CoreLicenseConfiguration : GalroTixAppConfig
    {
        /// <summary>
        /// Fixes the title and application kind and starts with IsPro true and 99 screens, both
        /// still settable inside the assembly.
        /// </summary>
        public CoreLicenseConfiguration(string relativePath) : base(GalroTixApplications.Core, "Central", relativePath)
        {
            IsPro = true;
            Screens = 99;
        }

        internal int Screens { get; set; }
        internal bool IsPro { get; set; }
    }
}
