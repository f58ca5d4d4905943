// Working replacement for the input framework's library configuration, shared by the programs of a
// user and kept in a plain file (LocalApplicationData\galrotix\LibConfig.txt).
using System;
using System.IO;

namespace InputFramework.MultiUserControls.Utilities
{
    public class LibConfig : Singleton<LibConfig>
    {
        private static readonly string FilePath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "galrotix", "LibConfig.txt");

        /// <summary>
        /// Whether programs open their wall window instead of the desktop window; false when never set.
        /// </summary>
        public bool UseWallWindow
        {
            get => File.Exists(FilePath) && bool.TryParse(File.ReadAllText(FilePath).Trim(), out var value) && value;
            set
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, value.ToString());
            }
        }
    }
}
