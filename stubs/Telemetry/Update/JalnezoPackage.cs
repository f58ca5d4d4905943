// Working replacement for the update library's package: finds the newest version above the installed one
// in the update source (Singleton<PackageUpdateService>.Instance.Implementation).
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using InputFramework.MultiUserControls.Utilities;
using Telemetry.Update.Services;

namespace Telemetry.Update
{
    public class JalnezoPackage
    {
        private readonly string _id;
        private readonly Version _installedVersion;

        public JalnezoPackage(string name, string id, Version installedVersion)
        {
            Name = name;
            _id = id;
            _installedVersion = installedVersion;
        }

        public string Name { get; }

        /// <summary>
        /// The newest version above the installed one that has an installer, else null. A source that
        /// cannot be read also gives null unless <paramref name="throwOnError"/> is set.
        /// </summary>
        public async Task<PackageVersion> CheckUpdateAvailableAsync(bool throwOnError)
        {
            var service = Singleton<PackageUpdateService>.Instance.Implementation;
            try
            {
                var newest = (await service.ListAsync(_id))
                    .Select(entry => (Folder: entry, Version: Version.TryParse(entry, out var version) ? version : null))
                    .Where(entry => entry.Version != null && entry.Version > _installedVersion)
                    .OrderByDescending(entry => entry.Version)
                    .FirstOrDefault();
                if (newest.Folder == null)
                {
                    return null;
                }

                var folder = _id + "/" + newest.Folder;
                var installer = (await service.ListAsync(folder)).FirstOrDefault(entry => entry.EndsWith(".exe", StringComparison.OrdinalIgnoreCase));
                return installer == null ? null : new PackageVersion(Name + " " + newest.Version, service, folder + "/" + installer);
            }
            catch (Exception ex) when (!throwOnError)
            {
                Trace.TraceWarning($"Update source of {Name} could not be read: {ex.Message}");
                return null;
            }
        }
    }
}
