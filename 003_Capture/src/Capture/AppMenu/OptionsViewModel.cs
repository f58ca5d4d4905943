/*
 * Binds the options page to saved user settings, license state and localization. Telemetry is
 * stored in Properties.Settings and saved on every change. Wall window use is written to LibConfig
 * only when the license allows it. Language is read from and written to LocalizationSettings. The
 * reset command restores the default settings, saves them and announces the properties that depend
 * on them. The constructor listens for license window-mode changes so that CanUseWallWindow
 * bindings refresh.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using Core.GUI;
using InputFramework.MultiUserControls.Utilities;
using Licensing;
using Localization;
using Telemetry;

namespace Capture.AppMenu
{
    /// <summary>
    /// Controls available settings in the Options app menu
    /// </summary>
    public class OptionsViewModel : BindableObject
    {
        private bool _isWallMode;
        private bool _registerProtocolHandlerRunning;
        private readonly string _protocol = "capture";

        /// <summary>
        /// Creates new options view model instance.
        /// </summary>
        /// <param name="isWallMode">Is wall window mode enabled</param>
        public OptionsViewModel(bool isWallMode)
        {
            IsWallMode = isWallMode;
            // The can-execute check always returns true, so the reset command is always enabled.
            ResetToDefault = new RelayCommand(p => TryReset(), p => true);

            // When the license's enabled window modes change, a change notice is raised for
            // CanUseWallWindow so bindings read it again.
            GalroTixLicense.Config.EnabledWindowModesChanged += (_, __) => OnPropertyChanged(nameof(CanUseWallWindow));
        }

        /// <summary>
        /// True only when there are two or more UI cultures. An empty list or a single culture
        /// disables switching.
        /// </summary>
        public bool CanSwitchLanguages => AvailableLanguages.Count > 1;

        public bool IsTelemetryAvailable => TelemetryHelper.IsTelemetryAvailable;

        public bool IsTelemetryEnabled
        {
            get => Properties.Settings.Default.TelemetryEnabled;
            set
            {
                // Writes the value, notifies, then saves. A failed save is only traced, so the
                // value stays in memory even if it never reaches the settings file.
                Properties.Settings.Default.TelemetryEnabled = value;
                OnPropertyChanged(nameof(IsTelemetryEnabled));
                TrySave();
            }
        }

        public bool IsWallMode
        {
            get => _isWallMode;
            set
            {
                // Setting the same value returns before any notification.
                if (_isWallMode == value) return;

                _isWallMode = value;
                OnPropertyChanged(nameof(IsWallMode));
            }
        }

        public bool CanUseWallWindow => GalroTixLicense.Config.IsWallModeEnabled;

        public bool UseWallWindow
        {
            get => LibConfig.Instance.UseWallWindow;
            set
            {
                // Without license permission the value is dropped with no notification, and
                // LibConfig keeps its old value.
                if (CanUseWallWindow)
                {
                    LibConfig.Instance.UseWallWindow = value;
                    OnPropertyChanged(nameof(UseWallWindow));
                }
            }
        }

        public RelayCommand SetPageAspectPreset { get; private set; }

        public RelayCommand ResetToDefault { get; private set; }

        public RelayCommand SetProtocolHandler { get; }

        public List<CultureEntry> AvailableLanguages => LocalizationSettings.AvailableUiCultures;

        /// <summary>
        /// The current language.
        /// </summary>
        public CultureEntry Language
        {
            get { return LocalizationSettings.CurrentCultureEntry; }
            set
            {
                // No equality check here, so every set raises a change notice.
                LocalizationSettings.CurrentCultureEntry = value;
                OnPropertyChanged(nameof(Language));
            }
        }

        /// <summary>
        /// Stores the settings in the SettingsBase class. Fails silently.
        /// </summary>
        private void TrySave()
        {
            try
            {
                // Any exception from saving is caught and traced and is not passed to the caller.
                Properties.Settings.Default.Save();
            }
            catch (Exception e)
            {
                Trace.TraceError(@"Failed to store settings because of exception: {0}", e);
            }
        }

        /// <summary>
        /// Resets the settings. Fails silently.
        /// </summary>
        private void TryReset()
        {
            try
            {
                // Reset restores the default for every setting. INTERNAL_UpgradeRequired is then
                // set to false before the single save.
                Properties.Settings.Default.Reset();
                Properties.Settings.Default.INTERNAL_UpgradeRequired = false;
                TrySave();

                // Only these two properties are announced again after a reset.
                OnPropertyChanged(nameof(IsTelemetryEnabled));
                OnPropertyChanged(nameof(CanSwitchLanguages));
            }
            catch (Exception e)
            {
                Trace.TraceError(@"Failed to store settings because of exception: {0}", e);
            }
        }
    }
}
