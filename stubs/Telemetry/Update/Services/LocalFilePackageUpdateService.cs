// Working replacement for the update library's local update source: the folder UpdateConfig names
// (registry value UpdateFolder), in the layout described in PackageUpdateService.cs.
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telemetry.Update.Services
{
    public class LocalFilePackageUpdateService : IPackageUpdateService
    {
        public Task<string[]> ListAsync(string path)
        {
            var folder = UpdateConfig.UpdateFolder == null ? null : Path.Combine(UpdateConfig.UpdateFolder, path);
            return Task.FromResult(Directory.Exists(folder) ? Directory.GetFileSystemEntries(folder).Select(Path.GetFileName).ToArray() : new string[0]);
        }

        public Task<(Stream Stream, long Length)> OpenReadAsync(string path)
        {
            var stream = File.OpenRead(Path.Combine(UpdateConfig.UpdateFolder, path));
            return Task.FromResult<(Stream, long)>((stream, stream.Length));
        }
    }
}
