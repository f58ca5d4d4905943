// Working replacement for the update library's web update source: the address UpdateConfig names
// (registry value UpdateAddress), serving the layout described in PackageUpdateService.cs with folder
// listings (links to the entries, as a web server's directory listing or `python3 -m http.server` gives).
// With no address set it finds nothing.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Telemetry.Update.Services
{
    public class HttpPackageUpdateService : IPackageUpdateService
    {
        public async Task<string[]> ListAsync(string path)
        {
            if (string.IsNullOrEmpty(UpdateConfig.UpdateAddress))
            {
                return new string[0];
            }

            using (var client = new WebClient())
            {
                var listing = await client.DownloadStringTaskAsync(GetUri(path + "/"));
                return Regex.Matches(listing, "href=\"([^\"/?#]+)/?\"").Cast<Match>().Select(match => Uri.UnescapeDataString(match.Groups[1].Value)).ToArray();
            }
        }

        public async Task<(Stream Stream, long Length)> OpenReadAsync(string path)
        {
            using (var client = new WebClient())
            {
                var stream = await client.OpenReadTaskAsync(GetUri(path));
                long.TryParse(client.ResponseHeaders?[HttpResponseHeader.ContentLength], out var length);
                return (stream, length);
            }
        }

        private static Uri GetUri(string path)
        {
            return new Uri(new Uri(UpdateConfig.UpdateAddress.TrimEnd('/') + "/"), path);
        }
    }
}
