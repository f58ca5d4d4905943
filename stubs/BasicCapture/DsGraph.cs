// Plain stand-in for the DirectShow graph queries: a device given by name reports no video formats.
using System.Collections.Generic;
using System.Linq;
using DirectShowLib;

namespace BasicCapture
{
    public static class DsGraph
    {
        public static IEnumerable<string> GetSupportedVideoFormats(DsDevice device)
        {
            return Enumerable.Empty<string>();
        }
    }
}
