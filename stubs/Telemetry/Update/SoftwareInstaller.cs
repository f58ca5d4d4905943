// Working replacement for the update library's installer runner; the pending restart is read from the
// registry keys and value Windows sets for it.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace Telemetry.Update
{
    public static class SoftwareInstaller
    {
        /// <summary>
        /// Runs the installer and waits for it; a non-zero exit code throws.
        /// </summary>
        internal static async Task RunAsync(string installerPath)
        {
            using (var process = Process.Start(installerPath))
            {
                await Task.Run(() => process.WaitForExit());
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException($"{Path.GetFileName(installerPath)} exited with code {process.ExitCode}");
                }
            }
        }

        public static bool IsRestartPending()
        {
            return KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending") ||
                KeyExists(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired") ||
                Registry.GetValue(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\Session Manager", "PendingFileRenameOperations", null) != null;
        }

        private static bool KeyExists(string path)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key != null;
            }
        }
    }
}
