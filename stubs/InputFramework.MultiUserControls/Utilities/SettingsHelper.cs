// Working replacement for the input framework's settings helper.
using System.Configuration;

namespace InputFramework.MultiUserControls.Utilities
{
    public static class SettingsHelper
    {
        /// <summary>
        /// Takes over the user settings of the previous version when the flag setting is still set
        /// (a new version starts with the default, true), then clears the flag and saves.
        /// </summary>
        public static void CheckAndUpgrade(ApplicationSettingsBase settings, string upgradeFlagName)
        {
            if ((bool)settings[upgradeFlagName])
            {
                settings.Upgrade();
                settings[upgradeFlagName] = false;
                settings.Save();
            }
        }
    }
}
