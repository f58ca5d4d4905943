// Working replacement for the localization library: offers the UI languages the program ships
// (English, built in, and each culture folder beside the program holding satellite resources),
// saves the chosen one per user and applies it at start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Localization
{
    public static class LocalizationSettings
    {
        private static readonly string SavePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "galrotix", "UICulture.txt");

        private static List<CultureEntry> _availableUiCultures;

        public static List<CultureEntry> AvailableUiCultures
        {
            get
            {
                if (_availableUiCultures == null)
                {
                    string programDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                    _availableUiCultures = new[] { "en" }
                        .Concat(Directory.GetDirectories(programDir).Select(Path.GetFileName)
                            .Where(name => Directory.GetFiles(Path.Combine(programDir, name), "*.resources.dll").Length > 0
                                           && CultureInfo.GetCultures(CultureTypes.AllCultures).Any(c => c.Name == name)))
                        .Select(name => new CultureEntry(CultureInfo.GetCultureInfo(name)))
                        .ToList();
                }
                return _availableUiCultures;
            }
        }

        /// <summary>
        /// The language in use; setting it saves it and applies it to threads started from now on.
        /// </summary>
        public static CultureEntry CurrentCultureEntry
        {
            get
            {
                var current = Thread.CurrentThread.CurrentUICulture;
                return AvailableUiCultures.FirstOrDefault(e => e.Culture.Name == current.Name)
                       ?? AvailableUiCultures.FirstOrDefault(e => e.Culture.Name == current.TwoLetterISOLanguageName)
                       ?? AvailableUiCultures[0];
            }
            set
            {
                Directory.CreateDirectory(Path.GetDirectoryName(SavePath));
                File.WriteAllText(SavePath, value.Culture.Name);
                Apply(value.Culture);
            }
        }

        /// <summary>
        /// Applies the saved UI language, if one was saved.
        /// </summary>
        public static void Initialize()
        {
            if (File.Exists(SavePath))
            {
                Apply(CultureInfo.GetCultureInfo(File.ReadAllText(SavePath).Trim()));
            }
        }

        private static void Apply(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }

    public class CultureEntry
    {
        public CultureEntry(CultureInfo culture)
        {
            Culture = culture;
        }

        public CultureInfo Culture { get; }

        public override string ToString()
        {
            return Culture.NativeName;
        }
    }
}
