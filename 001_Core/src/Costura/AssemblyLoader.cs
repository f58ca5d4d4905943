/*
 * Resolves assemblies that the runtime cannot find on disk by loading them from deflate-compressed
 * resources embedded in the executing assembly. Attach subscribes ResolveAssembly to the
 * AppDomain's AssemblyResolve event once. Each request then goes through a negative cache, a scan
 * of already-loaded assemblies, and a lookup in assemblyNames. That lookup is keyed by the
 * lowercase short name, with the culture name as a prefix for satellite resource assemblies. A hit
 * is decompressed into memory and loaded from bytes; a miss is remembered in nullCache so later
 * requests for the same name return at once.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace  Costura
{
    /// <summary>
    /// The static tables are filled once by the type initializer, which the runtime runs before
    /// first use, so resolves read assemblyNames without a lock; only nullCache, which changes at
    /// run time, is guarded.
    /// </summary>
    [CompilerGenerated]
    static class AssemblyLoader
    {
        /// <summary>
        /// Guards nullCache, because AssemblyResolve can be raised on several threads at once and
        /// Dictionary does not support concurrent writes.
        /// </summary>
        static object nullCacheLock = new object();
        /// <summary>
        /// Keyed by the full requested display name (name, version, culture, key token), not the
        /// short name, so two requests differing only in version are cached separately.
        /// </summary>
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();
        /// <summary>
        /// Maps a lookup key to a manifest resource name; keys are lowercase except the culture
        /// prefix of satellite entries, and the default ordinal comparer makes the lookup
        /// case-sensitive.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        /// <summary>
        /// Uses the same key scheme as assemblyNames, for debug symbol resources loaded alongside
        /// an assembly when present.
        /// </summary>
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        static AssemblyLoader()
        {
            // Each key must match what ReadFromEmbeddedResources builds; for example, a request
            // for Telemetry.resources with culture de-DE becomes "de-DE.telemetry.resources", the
            // key of the de-DE telemetry entry. A duplicate key makes Add throw inside the type
            // initializer, which leaves the whole class unusable with TypeInitializationException.
            assemblyNames.Add("ar.core.calibration.multipatternconfiguratorlib.resources", "costura.ar.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("ar.inputframework.multiusercontrols.resources", "costura.ar.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("ar.penstatelibrary.resources", "costura.ar.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("ar.telemetry.resources", "costura.ar.telemetry.resources.dll.compressed");
            assemblyNames.Add("configuration", "costura.configuration.dll.compressed");
            assemblyNames.Add("conoto.net", "costura.conoto.net.dll.compressed");
            assemblyNames.Add("core.calibration.datastructure", "costura.core.calibration.datastructure.dll.compressed");
            assemblyNames.Add("core.calibration.multipatternconfiguratorlib", "costura.core.calibration.multipatternconfiguratorlib.dll.compressed");
            assemblyNames.Add("costura", "costura.costura.dll.compressed");
            assemblyNames.Add("de-DE.core.calibration.multipatternconfiguratorlib.resources", "costura.de-DE.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("de-DE.inputframework.multiusercontrols.resources", "costura.de-DE.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("de-DE.penstatelibrary.resources", "costura.de-DE.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("de-DE.telemetry.resources", "costura.de-DE.telemetry.resources.dll.compressed");
            assemblyNames.Add("emoji.wpf", "costura.emoji.wpf.dll.compressed");
            assemblyNames.Add("es.core.calibration.multipatternconfiguratorlib.resources", "costura.es.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("es.inputframework.multiusercontrols.resources", "costura.es.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("es.penstatelibrary.resources", "costura.es.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("es.telemetry.resources", "costura.es.telemetry.resources.dll.compressed");
            assemblyNames.Add("exceptionreporter.winforms", "costura.exceptionreporter.winforms.dll.compressed");
            assemblyNames.Add("fr.core.calibration.multipatternconfiguratorlib.resources", "costura.fr.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("fr.inputframework.multiusercontrols.resources", "costura.fr.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("fr.penstatelibrary.resources", "costura.fr.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("fr.telemetry.resources", "costura.fr.telemetry.resources.dll.compressed");
            assemblyNames.Add("hardcodet.wpf.taskbarnotification", "costura.hardcodet.wpf.taskbarnotification.dll.compressed");
            assemblyNames.Add("hi.core.calibration.multipatternconfiguratorlib.resources", "costura.hi.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("hi.inputframework.multiusercontrols.resources", "costura.hi.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("hi.penstatelibrary.resources", "costura.hi.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("hi.telemetry.resources", "costura.hi.telemetry.resources.dll.compressed");
            assemblyNames.Add("inputframework", "costura.inputframework.dll.compressed");
            assemblyNames.Add("inputframework.multiusercontrols", "costura.inputframework.multiusercontrols.dll.compressed");
            assemblyNames.Add("inputframework.multiusercontrols.utilities", "costura.inputframework.multiusercontrols.utilities.dll.compressed");
            assemblyNames.Add("inputframework.tangibles", "costura.inputframework.tangibles.dll.compressed");
            assemblyNames.Add("interop.anotogenericstreamer", "costura.interop.anotogenericstreamer.dll.compressed");
            assemblyNames.Add("interop.dpmaincontroller", "costura.interop.dpmaincontroller.dll.compressed");
            assemblyNames.Add("inthehand.net.personal", "costura.inthehand.net.personal.dll.compressed");
            assemblyNames.Add("ionic.zip.reduced", "costura.ionic.zip.reduced.dll.compressed");
            assemblyNames.Add("itextsharp", "costura.itextsharp.dll.compressed");
            assemblyNames.Add("ja.core.calibration.multipatternconfiguratorlib.resources", "costura.ja.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("ja.inputframework.multiusercontrols.resources", "costura.ja.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("ja.penstatelibrary.resources", "costura.ja.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("ja.telemetry.resources", "costura.ja.telemetry.resources.dll.compressed");
            assemblyNames.Add("just4therecord", "costura.just4therecord.dll.compressed");
            assemblyNames.Add("ko.core.calibration.multipatternconfiguratorlib.resources", "costura.ko.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("ko.inputframework.multiusercontrols.resources", "costura.ko.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("ko.penstatelibrary.resources", "costura.ko.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("ko.telemetry.resources", "costura.ko.telemetry.resources.dll.compressed");
            assemblyNames.Add("localization", "costura.localization.dll.compressed");
            assemblyNames.Add("markdown.xaml", "costura.markdown.xaml.dll.compressed");
            assemblyNames.Add("microsoft.appcenter.analytics", "costura.microsoft.appcenter.analytics.dll.compressed");
            assemblyNames.Add("microsoft.appcenter.crashes", "costura.microsoft.appcenter.crashes.dll.compressed");
            assemblyNames.Add("microsoft.appcenter", "costura.microsoft.appcenter.dll.compressed");
            assemblyNames.Add("microsoft.hockeyapp.core45", "costura.microsoft.hockeyapp.core45.dll.compressed");
            assemblyNames.Add("microsoft.ink", "costura.microsoft.ink.dll.compressed");
            assemblyNames.Add("microsoft.surface.core", "costura.microsoft.surface.core.dll.compressed");
            assemblyNames.Add("microsoft.surface", "costura.microsoft.surface.dll.compressed");
            assemblyNames.Add("microsoft.surface.presentation", "costura.microsoft.surface.presentation.dll.compressed");
            assemblyNames.Add("microsoft.win32.primitives", "costura.microsoft.win32.primitives.dll.compressed");
            assemblyNames.Add("microsoft.windowsapicodepack", "costura.microsoft.windowsapicodepack.dll.compressed");
            assemblyNames.Add("microsoft.windowsapicodepack.shell", "costura.microsoft.windowsapicodepack.shell.dll.compressed");
            assemblyNames.Add("neopenservicelibrary", "costura.neopenservicelibrary.dll.compressed");
            assemblyNames.Add("neosmartpen.net", "costura.neosmartpen.net.dll.compressed");
            assemblyNames.Add("neosmartpen.net.protocol.v1", "costura.neosmartpen.net.protocol.v1.dll.compressed");
            assemblyNames.Add("neosmartpen.net.protocol.v2", "costura.neosmartpen.net.protocol.v2.dll.compressed");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll.compressed");
            assemblyNames.Add("penconfiglibrary", "costura.penconfiglibrary.dll.compressed");
            assemblyNames.Add("penstatelibrary", "costura.penstatelibrary.dll.compressed");
            assemblyNames.Add("pixellab.common", "costura.pixellab.common.dll.compressed");
            assemblyNames.Add("pixellab.core", "costura.pixellab.core.dll.compressed");
            assemblyNames.Add("pointdeviceservice.neoprovider", "costura.pointdeviceservice.neoprovider.dll.compressed");
            assemblyNames.Add("pointdeviceservice.pengenspcdprovider", "costura.pointdeviceservice.pengenspcdprovider.dll.compressed");
            assemblyNames.Add("pointdeviceservice.spcdprovider", "costura.pointdeviceservice.spcdprovider.dll.compressed");
            assemblyNames.Add("pointdeviceservice.udpprovider", "costura.pointdeviceservice.udpprovider.dll.compressed");
            assemblyNames.Add("pointdeviceservicelib", "costura.pointdeviceservicelib.dll.compressed");
            assemblyNames.Add("protobuf-net", "costura.protobuf-net.dll.compressed");
            assemblyNames.Add("qrcoder", "costura.qrcoder.dll.compressed");
            assemblyNames.Add("ru.core.calibration.multipatternconfiguratorlib.resources", "costura.ru.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("ru.inputframework.multiusercontrols.resources", "costura.ru.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("ru.penstatelibrary.resources", "costura.ru.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("ru.telemetry.resources", "costura.ru.telemetry.resources.dll.compressed");
            assemblyNames.Add("sharpvectors.converters", "costura.sharpvectors.converters.dll.compressed");
            assemblyNames.Add("sharpvectors.core", "costura.sharpvectors.core.dll.compressed");
            assemblyNames.Add("sharpvectors.css", "costura.sharpvectors.css.dll.compressed");
            assemblyNames.Add("sharpvectors.dom", "costura.sharpvectors.dom.dll.compressed");
            assemblyNames.Add("sharpvectors.model", "costura.sharpvectors.model.dll.compressed");
            assemblyNames.Add("sharpvectors.rendering.wpf", "costura.sharpvectors.rendering.wpf.dll.compressed");
            assemblyNames.Add("sharpvectors.runtime", "costura.sharpvectors.runtime.dll.compressed");
            assemblyNames.Add("sqlite-net", "costura.sqlite-net.dll.compressed");
            assemblyNames.Add("sqlitepclraw.batteries_green", "costura.sqlitepclraw.batteries_green.dll.compressed");
            assemblyNames.Add("sqlitepclraw.batteries_v2", "costura.sqlitepclraw.batteries_v2.dll.compressed");
            assemblyNames.Add("sqlitepclraw.core", "costura.sqlitepclraw.core.dll.compressed");
            assemblyNames.Add("sqlitepclraw.provider.e_sqlite3", "costura.sqlitepclraw.provider.e_sqlite3.dll.compressed");
            assemblyNames.Add("strokeserviceproxy", "costura.strokeserviceproxy.dll.compressed");
            assemblyNames.Add("sv.core.calibration.multipatternconfiguratorlib.resources", "costura.sv.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("sv.inputframework.multiusercontrols.resources", "costura.sv.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("sv.penstatelibrary.resources", "costura.sv.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("sv.telemetry.resources", "costura.sv.telemetry.resources.dll.compressed");
            assemblyNames.Add("system.diagnostics.diagnosticsource", "costura.system.diagnostics.diagnosticsource.dll.compressed");
            assemblyNames.Add("system.diagnostics.tracing", "costura.system.diagnostics.tracing.dll.compressed");
            assemblyNames.Add("system.io.compression", "costura.system.io.compression.dll.compressed");
            assemblyNames.Add("system.io", "costura.system.io.dll.compressed");
            assemblyNames.Add("system.net.http", "costura.system.net.http.dll.compressed");
            assemblyNames.Add("system.runtime.interopservices", "costura.system.runtime.interopservices.dll.compressed");
            assemblyNames.Add("system.runtime.windowsruntime", "costura.system.runtime.windowsruntime.dll.compressed");
            assemblyNames.Add("system.runtime.windowsruntime.ui.xaml", "costura.system.runtime.windowsruntime.ui.xaml.dll.compressed");
            assemblyNames.Add("system.windows.interactivity", "costura.system.windows.interactivity.dll.compressed");
            assemblyNames.Add("telemetry", "costura.telemetry.dll.compressed");
            assemblyNames.Add("tuiosender", "costura.tuiosender.dll.compressed");
            assemblyNames.Add("typography.glyphlayout", "costura.typography.glyphlayout.dll.compressed");
            assemblyNames.Add("typography.openfont", "costura.typography.openfont.dll.compressed");
            assemblyNames.Add("unityengine", "costura.unityengine.dll.compressed");
            assemblyNames.Add("win32mapi", "costura.win32mapi.dll.compressed");
            assemblyNames.Add("zh.core.calibration.multipatternconfiguratorlib.resources", "costura.zh.core.calibration.multipatternconfiguratorlib.resources.dll.compressed");
            assemblyNames.Add("zh.inputframework.multiusercontrols.resources", "costura.zh.inputframework.multiusercontrols.resources.dll.compressed");
            assemblyNames.Add("zh.penstatelibrary.resources", "costura.zh.penstatelibrary.resources.dll.compressed");
            assemblyNames.Add("zh.telemetry.resources", "costura.zh.telemetry.resources.dll.compressed");
        }

        /// <summary>
        /// Maps a missing culture to the empty string, so an assembly with no culture and one with
        /// the invariant culture, whose Name is empty, compare as equal.
        /// </summary>
        static string CultureToString(System.Globalization.CultureInfo culture)
        {
            if (culture == null)
            {
                return "";
            }

            return culture.Name;
        }

        /// <summary>
        /// Returns the first loaded assembly whose short name matches case-insensitively and whose
        /// culture matches. Version and public key token are ignored, so a request for any version
        /// of a loaded library gets the copy already loaded. Returns null when nothing matches.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                var assemblyName = assembly.GetName();
                if (string.Equals(assemblyName.Name, name.Name, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(CultureToString(assemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.OrdinalIgnoreCase))
                {
                    return assembly;
                }
            }
            return null;
        }

        static void CopyTo(Stream source, Stream destination)
        {
            // Reads 81920 bytes at a time; the loop ends when Read returns 0, which marks end of
            // stream, and writes only the bytes actually read, so a short final chunk is not
            // padded.
            var buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
            {
                destination.Write(buffer, 0, read);
            }
        }

        /// <summary>
        /// For names ending in ".compressed", the whole resource is inflated into a MemoryStream
        /// that the caller then owns. Other names return the raw manifest stream, which is null
        /// when no resource of that name exists.
        /// </summary>
        static Stream LoadStream(string fullname)
        {
            var current = Assembly.GetExecutingAssembly();

            if (fullname.EndsWith(".compressed"))
            {
                // Disposing these two streams after the copy leaves memStream open, since it is
                // not part of the using chain.
                using (var compressedStream = current.GetManifestResourceStream(fullname))
                using (var deflateStream = new DeflateStream(compressedStream, CompressionMode.Decompress))
                {
                    var memStream = new MemoryStream();
                    CopyTo(deflateStream, memStream);
                    // Rewinds to the start; without this, the caller's ReadStream would read from
                    // the end and get no bytes.
                    memStream.Position = 0;
                    return memStream;
                }
            }

            return current.GetManifestResourceStream(fullname);
        }

        /// <summary>
        /// Returns null when the key is not in the table, which callers treat as "not embedded"
        /// rather than as an error.
        /// </summary>
        static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            string resourceName;
            if (resourceNames.TryGetValue(name, out resourceName))
            {
                return LoadStream(resourceName);
            }
            return null;
        }

        /// <summary>
        /// Sizes the buffer from Length, so the stream must be seekable with a known length, as the
        /// MemoryStream from the compressed path is.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// Builds the lookup key, loads the assembly bytes, and adds symbols only if a symbol
        /// resource exists under the same key; returns null when no resource maps to the key.
        /// </summary>
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var assemblyShortName = requestedAssemblyName.Name.ToLowerInvariant();
            // A non-null culture with an empty Name is the invariant culture and counts as a main
            // assembly, not a satellite.
            var isSatelliteAssembly = requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name);

            if (isSatelliteAssembly)
            {
                // Only the short name is lowercased and the culture name keeps its case, so
                // "Telemetry.resources" with culture de-DE gives "de-DE.telemetry.resources",
                // matching the table entry exactly.
                assemblyShortName = String.Format("{0}.{1}", requestedAssemblyName.CultureInfo.Name, assemblyShortName);
            }

            byte[] assemblyData;
            // A using block accepts a null stream and skips Dispose, which lets the null check sit
            // inside it.
            using (var assemblyStream = LoadStream(assemblyNames, assemblyShortName))
            {
                if (assemblyStream == null)
                    return null;

                assemblyData = ReadStream(assemblyStream);
            }

            using (var symbolsStream = LoadStream(symbolNames, assemblyShortName))
            {
                if (symbolsStream != null)
                {
                    var symbolsData = ReadStream(symbolsStream);
                    // Loading from byte arrays leaves the assembly's Location empty, since it has
                    // no file on disk.
                    return Assembly.Load(assemblyData, symbolsData);
                }
            }

            return Assembly.Load(assemblyData);

        }

        /// <summary>
        /// Handler for AssemblyResolve; returning null tells the runtime that this handler could
        /// not supply the assembly, and the load then fails unless another handler supplies it.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                // A name that already failed returns null before any scanning or decompression, so
                // repeated probes for an absent assembly stay cheap.
                if (nullCache.ContainsKey(e.Name))
                {
                    return null;
                }
            }

            // Parses the display name so that the name and culture can be compared separately.
            var name = new AssemblyName(e.Name);

            // Assemblies loaded from bytes are not reused by the runtime's own binding, so later
            // requests for them arrive here again; returning the loaded copy keeps one instance
            // per name and culture.
            var existingAssembly = ReadExistingAssembly(name);
            if (existingAssembly != null)
            {
                return existingAssembly;
            }

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, name);

            // Only misses are cached here; hits need no entry because ReadExistingAssembly finds
            // them on the next request.
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    nullCache[e.Name] = true;
                }

                if (name.Flags.HasFlag(AssemblyNameFlags.Retargetable))
                {
                    // This is needed to load retargetable assemblies
                    // See https://blogs.msdn.microsoft.com/dotnet/2014/05/06/microsoft-net-framework-4-5-1-is-now-available/
                	// In particular, the section on "AssemblyLoad event will fail to load retargetable assemblies"
                    assembly = Assembly.Load(name);
                }
            }

            return assembly;
        }

        /// <summary>
        /// Holds 0 until Attach first runs and 1 afterwards; it is read and written only through
        /// Interlocked.
        /// </summary>
        static int isAttached;

        public static void Attach()
        {
            // Interlocked.Exchange sets the flag and returns its old value in one atomic step, so
            // among concurrent or repeated callers only the first subscribes; a second
            // subscription would run every resolve twice.
            if (Interlocked.Exchange(ref isAttached, 1) == 1)
            {
                return;
            }

            // Must run before the first type from an embedded assembly is needed, because the
            // event fires only for failed loads after subscription.
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
        }
    }
}

/// <summary>
/// Holds tool version strings as constants, which are inlined into any code that reads them.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "3.0.3.0";
    internal const string Costura = "2.0.1.0";
}
