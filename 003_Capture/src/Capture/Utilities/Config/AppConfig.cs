/*
 * Opens the executable's configuration file once, in the static constructor. It makes sure a
 * "CaptureConfig" section exists, creating one with default values if it is absent, and saves the
 * file in full mode. Capture exposes that section. The public parameterless constructor does
 * nothing, so an instance made with it has a null Capture.
 */
using System;
using System.Configuration;
using Capture.Properties;

namespace Capture.Utilities.Config
{
    public class AppConfig
    {
        private static readonly AppConfig _instance = null;
        private CaptureConfig _captureConfig;
        
        static AppConfig()
        {
            _instance = new AppConfig(true);
        }

        public static AppConfig Instance => _instance;

        public CaptureConfig Capture => _captureConfig;

        private AppConfig(bool load)
        {
            var conf = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            GetOrCreateSection(conf, @"CaptureConfig", out _captureConfig);
            
            conf.Save(ConfigurationSaveMode.Full);
        }

        public AppConfig()
        {
        }

        /// <summary>
        /// If the key is missing, a default T is created and added. ForceSave makes the section be
        /// written even when unchanged, and the file is then saved. If the key holds a section of
        /// another type, the as cast returns null and the next line throws.
        /// </summary>
        private void GetOrCreateSection<T>(Configuration config, string key, out T section) where T: ConfigurationSection
        {
            if (config.Sections[key] == null)
            {
                T defaultConfig = Activator.CreateInstance<T>();
                config.Sections.Add(key, defaultConfig);
            }
            
            section = config.Sections[key] as T;
            section.SectionInformation.ForceSave = true;
            config.Save(ConfigurationSaveMode.Full);
        }
    }
}
