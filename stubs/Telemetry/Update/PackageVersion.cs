// Working replacement for the update library's package version: downloads its installer from the update
// source into a temp folder and hands back the delegate that runs it.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Telemetry.Update.Services;

namespace Telemetry.Update
{
    public class PackageVersion
    {
        private readonly IPackageUpdateService _service;
        private readonly string _installerPath;

        internal PackageVersion(string title, IPackageUpdateService service, string installerPath)
        {
            Title = title;
            _service = service;
            _installerPath = installerPath;
        }

        /// <summary>
        /// Package name and version, e.g. "Jalnezo Central 3.11.2".
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Copies the installer to a new temp folder. <paramref name="progress"/> is called after each block
        /// and cancels the download by returning true; the result is then null. Otherwise the result runs
        /// the installer (throwing when it fails) and removes the copy.
        /// </summary>
        public async Task<Func<Task>> DownloadAsync(Func<ProgressChangedEventArgs, bool> progress)
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var file = Path.Combine(folder, Path.GetFileName(_installerPath));
            Directory.CreateDirectory(folder);
            var cancelled = false;
            var (source, length) = await _service.OpenReadAsync(_installerPath);
            using (source)
            using (var target = File.Create(file))
            {
                var buffer = new byte[81920];
                long copied = 0;
                int read;
                while (!cancelled && (read = await source.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read);
                    copied += read;
                    cancelled = progress(new ProgressChangedEventArgs(length > 0 ? (int)(copied * 100 / length) : 0, null));
                }
            }

            if (cancelled)
            {
                Directory.Delete(folder, true);
                return null;
            }

            return async () =>
            {
                try
                {
                    await SoftwareInstaller.RunAsync(file);
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            };
        }
    }
}
