// Working replacement for the update library's update source. A source, a folder or a web address,
// holds one folder per package id, in it one folder per version, in it the installer:
//
//   <source>/<package id>/<version>/<installer>.exe      e.g.  updates/central/3.11.2/setup.exe
//
// The version folders are named as System.Version parses them; the installer is the .exe file in its
// version folder. The installer runs without arguments and reports failure by a non-zero exit code.
using System.IO;
using System.Threading.Tasks;

namespace Telemetry.Update.Services
{
    public interface IPackageUpdateService
    {
        /// <summary>
        /// The names of the entries of a folder of the source ("id" or "id/version"); none when it is absent.
        /// </summary>
        Task<string[]> ListAsync(string path);

        /// <summary>
        /// Opens a file of the source ("id/version/setup.exe"), with its length (0 when unknown).
        /// </summary>
        Task<(Stream Stream, long Length)> OpenReadAsync(string path);
    }

    public class PackageUpdateService
    {
        /// <summary>
        /// The source the packages look in: the local update folder in update test mode, else the update address.
        /// </summary>
        public IPackageUpdateService Implementation { get; set; } = UpdateConfig.IsUpdateTest
            ? (IPackageUpdateService)new LocalFilePackageUpdateService()
            : new HttpPackageUpdateService();
    }
}
