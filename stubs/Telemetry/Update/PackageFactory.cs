// Working replacement for the update library's package lookup. The installed package is described by
// package.config in the parent folder of the folder that holds the program and Telemetry.dll:
//
//   <package name="Jalnezo Central" id="central" version="3.11.0" />
//
// name is shown to the user, id names the package's folder in the update source (see PackageUpdateService)
// and version is the installed version.
using System;
using System.IO;
using System.Xml.Linq;

namespace Telemetry.Update
{
    public static class PackageFactory
    {
        /// <summary>
        /// The installed package, read from package.config; null when there is none.
        /// </summary>
        public static JalnezoPackage Current
        {
            get
            {
                var programFolder = Path.GetDirectoryName(typeof(PackageFactory).Assembly.Location);
                var file = Path.Combine(Path.GetDirectoryName(programFolder), "package.config");
                if (!File.Exists(file))
                {
                    return null;
                }

                var package = XElement.Load(file);
                return new JalnezoPackage((string)package.Attribute("name"), (string)package.Attribute("id"), Version.Parse((string)package.Attribute("version")));
            }
        }
    }
}
