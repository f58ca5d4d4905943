// Working replacement for the update library's settings, read from registry values under
// HKEY_LOCAL_MACHINE\Software\Jalnezo\Update:
//   IsUpdateTest  (DWORD)  not 0: updates come from the folder UpdateFolder
//   UpdateFolder  (string) a folder in the layout of PackageUpdateService
//   UpdateAddress (string) an http(s) address serving that layout (as a web server's folder listing)
// With none of them set no update is found.
using Microsoft.Win32;

namespace Telemetry.Update
{
    public static class UpdateConfig
    {
        private const string Key = @"HKEY_LOCAL_MACHINE\Software\Jalnezo\Update";

        public static bool IsUpdateTest => Registry.GetValue(Key, "IsUpdateTest", null) is int value && value != 0;

        internal static string UpdateFolder => Registry.GetValue(Key, "UpdateFolder", null) as string;

        internal static string UpdateAddress => Registry.GetValue(Key, "UpdateAddress", null) as string;
    }
}
