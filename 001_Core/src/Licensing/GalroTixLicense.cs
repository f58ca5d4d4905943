/*
 * Works out which desktop application is running from the entry assembly's product name and finds
 * each application's executable through machine registry keys. It then checks licenses through an
 * ordered list of license projects that share one configuration and are built on a COM licensing
 * component. The application configs are built from the discovered paths when the type
 * initializes. CheckLicense stores the first project that accepts an application in a dictionary.
 * The name, demo flag, serial, customer and dialog accessors read only from that dictionary, so
 * they return fallback values until a check has succeeded. LicenseSettings stores a name, an email
 * and serial numbers as data-contract XML in the shared license folder.
 */
namespace Licensing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using LicProtector;
    using System.Net;

    using Microsoft.Win32;
    using System.Runtime.Serialization;
    using System.Reflection.Emit;

    [System.Reflection.ObfuscationAttribute(Exclude = false, Feature = "preset(normal)")]
    public static class GalroTixLicense
    {
        #region Replaced for obfuscation

        const bool EnableLogin = true;

        #endregion

        #region Variable and fields for license checks

        /// <summary>
        /// GetValueFromRegistry reads this root first and falls back to the WOW6432Node root below,
        /// which is where keys written by 32-bit installers appear on 64-bit Windows.
        /// </summary>
        static readonly string RegistryPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Jalnezo\";
        static readonly string RegistryPath64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Jalnezo\";
        /// <summary>
        /// Ends with a separator so that LicenseFolder can be built by plain concatenation.
        /// </summary>
        internal static readonly string GlobalSettingsBaseFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar + "galrotix" + Path.DirectorySeparatorChar;
        internal static readonly string LicenseFolder = GlobalSettingsBaseFolder + "LicenseFiles" + Path.DirectorySeparatorChar;

        /// <summary>
        /// Each call creates a new COM instance from its CLSID and hands ownership to the caller,
        /// as WindowsID shows by calling Quit in a finally block. An unregistered class surfaces as
        /// a COMException from CreateInstance, which CheckLicense and the Find methods catch.
        /// </summary>
        internal static LicProtectorEXE410 CreateLicProtectorEXE410()
        {
            // Load LicProtector.
            var licensingClass = (LicProtectorEXE410)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("36A5857F-681B-4DCE-A9DD-DC451EECAEDD")));
            var licProtectorUrl = new Uri("https://activate.galrotix.example");
            // GetProxy returns the same Uri when no proxy applies, so the proxy setting is turned
            // on only when a different proxy address comes back.
            var systemProxy = WebRequest.DefaultWebProxy?.GetProxy(licProtectorUrl);
            if (systemProxy != null && systemProxy != licProtectorUrl)
            {
                licensingClass.UseLocalIEProxy = true;
            }
            licensingClass.SetLanguage("2");
            licensingClass.SecurityLevel = 1;
            return licensingClass;
        }

        /// <summary>
        /// Static initializers run in textual order, so these configs must stay above Config and
        /// _licenseProjects, or those would receive nulls. FindAppPath runs during type
        /// initialization and yields null for applications that aren't installed.
        /// </summary>
        internal static CoreLicenseConfiguration CoreConfig = new CoreLicenseConfiguration(FindAppPath(GalroTixApplications.Core));
        internal static GalroTixAppConfig SketchConfig = new GalroTixAppConfig(GalroTixApplications.Sketch, "Sketch", FindAppPath(GalroTixApplications.Sketch));
        internal static GalroTixAppConfig BrainstormConfig = new GalroTixAppConfig(GalroTixApplications.Brainstorm, "Flow", FindAppPath(GalroTixApplications.Brainstorm));
        internal static GalroTixAppConfig WriteConfig = new GalroTixAppConfig(GalroTixApplications.Write, "Paper", FindAppPath(GalroTixApplications.Write));
        internal static GalroTixAppConfig CaptureConfig = new GalroTixAppConfig(GalroTixApplications.Capture, "Capture", FindAppPath(GalroTixApplications.Capture));
        internal static GalroTixConfig Config = new GalroTixConfig(CoreConfig, SketchConfig, BrainstormConfig, WriteConfig, CaptureConfig);

        /// <summary>
        /// Order matters: CheckLicense lets the first project that can handle an application decide
        /// the outcome, and FindLicenseForSerialNumber returns the first match. Every entry except
        /// the first is set to run its check without GUI.
        /// </summary>
        readonly static LicenseProjectBase[] _licenseProjects = new LicenseProjectBase[]
        {
            new WallEditionLicense(Config),
            new DisplayEditionLicense(Config) { IsGuiEnabled=false},
            new DesktopBundleLicense(Config) { IsGuiEnabled=false},
            new CoreLicense(Config) { IsGuiEnabled=false},
            new WriteLicense(Config) { IsGuiEnabled=false},
            new SketchLicense(Config) { IsGuiEnabled=false},
            new BrainstormLicense(Config) { IsGuiEnabled=false},
            new CaptureLicense(Config) { IsGuiEnabled=false},
        };
        /// <summary>
        /// This order fixes the order of the entries GetAppMenuItems returns.
        /// </summary>
        readonly static GalroTixAppConfig[] _appConfigs = new GalroTixAppConfig[]
        {
            CoreConfig, BrainstormConfig,WriteConfig, SketchConfig, CaptureConfig
        };

        /// <summary>
        /// Filled only by CheckLicense, with at most one entry per application, and read by every
        /// accessor below.
        /// </summary>
        static Dictionary<GalroTixApplications, LicenseProjectBase> _loadedLicenseProjects = new Dictionary<GalroTixApplications, LicenseProjectBase>();

        /// <summary>
        /// Registry.GetValue returns null when the key is missing and returns defaultValue when
        /// only the value name is missing. The comparison is by object reference, so the second
        /// root is read only when the first lookup hands back that exact defaultValue object. With
        /// a null default, a missing key (null) also triggers the fallback. Path.Combine with an
        /// empty relativePath yields the root itself.
        /// </summary>
        internal static object GetValueFromRegistry(string relativePath, string name, object defaultValue)
        {
            var path = Path.Combine(RegistryPath, relativePath);
            var path2 = Path.Combine(RegistryPath64, relativePath);
            object value = null;
            if ((value = Registry.GetValue(path, name, defaultValue)) != defaultValue)
            {
                return value;
            }
            else
            {
                value = Registry.GetValue(path2, name, defaultValue);
                return value;
            }
        }

        internal static object GetValueFromRegistry(string name, object defaultValue)
        {
            return GetValueFromRegistry("", name, defaultValue);
        }

        internal static object GetValueFromRegistry(string relativePath, string name)
        {
            return GetValueFromRegistry(relativePath, name, null);
        }

        internal static object GetValueFromRegistry(string name)
        {
            return GetValueFromRegistry("", name, null);
        }

        internal static LicenseProjectBase[] LicenseProjects { get { return _licenseProjects; } }

        #endregion

        #region Check License

        /// <summary>
        /// Throws when the product name matches no known application, which always happens for
        /// Remote because GetCurrentApplication never returns it.
        /// </summary>
        internal static CheckLicenseResults CheckLicense()
        {
            var app = GetCurrentApplication();
            if (app == null) throw new InvalidOperationException("Failed to recognize which application is running for license check");
            return CheckLicense(app.Value);
        }

        /// <summary>
        /// SetDefaults runs on every call before any project is tried. An application already in
        /// the dictionary returns OK on the first pass without checking again. Otherwise the first
        /// project that handles the application and initializes decides the result alone, and later
        /// projects are never tried after it fails. COM failures are traced and reported as
        /// NoLicenseApplicable; other exceptions propagate.
        /// </summary>
        internal static CheckLicenseResults CheckLicense(GalroTixApplications application, bool noUI = false)
        {
            try
            {
                Config.SetDefaults();

                foreach (LicenseProjectBase licenseProjectBase in _licenseProjects)
                {
                    if (_loadedLicenseProjects.ContainsKey(application))
                        return CheckLicenseResults.OK;

                    if (licenseProjectBase.CanHandleApplication(application) && licenseProjectBase.Initialize())
                    {
                        // noUI forces the no-GUI path for every project. For example, with noUI
                        // false only the first array entry, which isn't set to IsGuiEnabled=false,
                        // may take the dialog path. The retry value on failure comes from the
                        // project's IsGuiEnabled, not from noUI.
                        if ((noUI || !licenseProjectBase.IsGuiEnabled) ? licenseProjectBase.CheckLicenseNoGui(application, false) : licenseProjectBase.CheckLicense(application))
                        {
                            _loadedLicenseProjects.Add(application, licenseProjectBase);
                            return CheckLicenseResults.OK;
                        }
                        else
                            return licenseProjectBase.IsGuiEnabled ?
                                CheckLicenseResults.RetryWithGUIDialog :
                                CheckLicenseResults.RetryWithoutGUIDialog;
                    }
                }

                return CheckLicenseResults.NoLicenseApplicable;
            }
            catch (COMException COMException)
            {
                System.Diagnostics.Trace.TraceError("Licensing: Error loading LicProtector COM dll: " + COMException);
                return CheckLicenseResults.NoLicenseApplicable;
            }
        }

        /// <summary>
        /// Needs a prior successful CheckLicense for the current application; otherwise the
        /// dictionary indexer throws KeyNotFoundException.
        /// </summary>
        internal static async Task<bool> VerifyLicenseOnlineAsync()
        {
            var application = GetCurrentApplication();
            if (application == null)
                return false;
            var licenseProject = _loadedLicenseProjects[application.Value];
            return await licenseProject.VerifyLicenseOnlineAsync();
        }

        public static bool IsObfuscatedAndLocked
        {
            get
            {
                return typeof(GalroTixLicense).GetField("RegistryPath") == null;
            }
        }

        /// <summary>
        /// Returns "n/a" both when the application isn't recognized and when no license project has
        /// been loaded for it.
        /// </summary>
        public static string CurrentLicenseName
        {
            get
            {
                var currApp = GetCurrentApplication();
                if (currApp != null)
                    return GetCurrentLicenseName(currApp.Value);
                return "n/a";
            }
        }

        public static string GetCurrentLicenseName(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                return _loadedLicenseProjects[application].Name;
            return "n/a";
        }

        /// <summary>
        /// False until CheckLicense has stored a project for the application, so an unchecked
        /// application never reports demo mode.
        /// </summary>
        public static bool GetIsDemo(GalroTixApplications application)
        {
            return _loadedLicenseProjects.ContainsKey(application) &&
                   _loadedLicenseProjects[application].MainModuleIsDemo;
        }

        public static bool IsDemo
        {
            get
            {
                var currApp = GetCurrentApplication();
                return currApp != null && GetIsDemo(currApp.Value);
            }
        }

        /// <summary>
        /// Returns an empty string while no license project is loaded for the application.
        /// </summary>
        public static string GetMainSerialNumber(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                return _loadedLicenseProjects[application].MainModuleSerialnumber;
            return "";
        }

        public static string MainSerialNumber
        {
            get
            {
                var currApp = GetCurrentApplication();
                if (currApp != null)
                    return GetMainSerialNumber(currApp.Value);
                return "";
            }
        }

        /// <summary>
        /// The fallback text here differs from MainCustomerName, which returns an empty string when
        /// the application isn't recognized.
        /// </summary>
        public static string GetMainCustomerName(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                return _loadedLicenseProjects[application].MainModuleCustomerName;
            return "no licensee";
        }

        public static string MainCustomerName
        {
            get
            {
                var currApp = GetCurrentApplication();
                if (currApp != null)
                    return GetMainCustomerName(currApp.Value);
                return "";
            }
        }

        /// <summary>
        /// Like the customer name, the fallback is "no email" for an unloaded application but an
        /// empty string from MainCustomerEmail when the application isn't recognized.
        /// </summary>
        public static string GetMainCustomerEmail(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                return _loadedLicenseProjects[application].MainModuleCustomerEmail;
            return "no email";
        }

        public static string MainCustomerEmail
        {
            get
            {
                var currApp = GetCurrentApplication();
                if (currApp != null)
                    return GetMainCustomerEmail(currApp.Value);
                return "";
            }
        }

        /// <summary>
        /// Uses its own short-lived COM instance instead of a loaded project, so it works before
        /// any license check. The return value is computed before the finally block calls Quit. If
        /// creation throws, lpobject stays null and Quit is skipped. Any failure is traced and
        /// yields an empty string.
        /// </summary>
        public static string WindowsID
        {
            get
            {
                LicProtector.ILicProtectorEXE410 lpobject = null;
                try
                {
                    lpobject = GalroTixLicense.CreateLicProtectorEXE410();
                    return lpobject.GetInstCode(LicProtector.LPCopyProtectEXE410.lpCPWindowsID);
                }
                catch (Exception exception)
                {
                    System.Diagnostics.Trace.WriteLine("Failed reading windows id: " + exception.Message);
                }
                finally
                {
                    lpobject?.Quit();
                }
                return "";
            }
        }

        /// <summary>
        /// Tries the current-user key first and then its Wow6432Node twin. A value stored as a
        /// non-string becomes null through the as cast, and a registry error also yields null.
        /// </summary>
        public static string PersonalInformationConsentInfo
        {
            get
            {
                try
                {
                    const string name = "GeneralDataPIIConsent";
                    return (
                        Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Jalnezo", name, null) ??
                        Registry.GetValue(@"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Jalnezo", name, null)
                    ) as String;
                }
                catch (Exception e)
                {
                    Trace.TraceInformation("Licensing::GetPersonalInformationConsentInfo: Failed to read registry because of {0}", e);
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes a single string such as "Date: &lt;UTC time in round-trip format&gt;; Software:
        /// &lt;entry assembly title&gt;; Version: &lt;entry assembly version&gt;". It goes only to
        /// the first current-user key, which the getter above reads first.
        /// </summary>
        public static void SetPersonalInformationConsentInfo()
        {
            try
            {
                const string Name = "GeneralDataPIIConsent";
                string value = string.Format("Date: {0:o}; ", DateTime.UtcNow);
                // If the entry assembly has no AssemblyTitleAttribute, the cast gives null and the
                // Title access throws. The catch below then traces it, and nothing is written.
                value += "Software: " + ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute), false)).Title + "; ";
                value += string.Format("Version: {0}", Assembly.GetEntryAssembly().GetName().Version);
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Jalnezo", Name, value);
            }
            catch (Exception e)
            {
                Trace.TraceInformation("Licensing::SetPersonalInformationConsentInfo: Failed to write registry because of {0}", e);
            }
        }

        #endregion

        #region Login Dialog/User Interface Handling

        /// <summary>
        /// Returns null instead of throwing when the application hasn't passed CheckLicense.
        /// </summary>
        internal static LicenseProjectBase GetLicenseProject(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                return _loadedLicenseProjects[application];
            return null;
        }

        public static void OpenLicenseDialog(object sender, object eventargs)
        {
            OpenLicenseDialog();
        }

        public static void OpenLicenseDialog()
        {
            var currApp = GetCurrentApplication();
            if (currApp != null)
                OpenLicenseDialog(currApp.Value);
        }

        /// <summary>
        /// Does nothing for an application without a loaded license project, so no dialog opens
        /// before a successful check.
        /// </summary>
        public static void OpenLicenseDialog(GalroTixApplications application)
        {
            if (_loadedLicenseProjects.ContainsKey(application))
                _loadedLicenseProjects[application].OpenLicenseDialog();
        }

        #endregion

        #region Find License for Serial Number / open appropriate dialog

        /// <summary>
        /// Unlike CheckLicense, this tries every project in array order, initializing each one, and
        /// returns the first project whose CheckSerial gives a non-empty string, paired with that
        /// string. On a COM failure it shows an error message box as well as tracing, and then
        /// returns null.
        /// </summary>
        internal static Tuple<LicenseProjectBase, string> FindLicenseForSerialNumber(string serialnumber)
        {
            try
            {
                foreach (LicenseProjectBase project in _licenseProjects)
                    if (project.Initialize())
                    {
                        var result = project.CheckSerial(serialnumber);
                        if (!String.IsNullOrEmpty(result))
                            return new Tuple<LicenseProjectBase, string>(project, result);
                    }
            }
            catch (COMException COMException)
            {
                System.Windows.MessageBox.Show("Could not find or load licprotector COM class. Please contact your IT administration and/or re-install this application.", "License Check Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                System.Diagnostics.Trace.WriteLine("GalroTixLicense: " + COMException);
            }
            return null;
        }

        /// <summary>
        /// Because Initialize is evaluated before the name test, every project up to and including
        /// the match is initialized. The name comparison is exact and case-sensitive.
        /// </summary>
        internal static LicenseProjectBase FindLicenseByName(string name)
        {
            try
            {
                foreach (LicenseProjectBase project in _licenseProjects)
                    if (project.Initialize() && project.Name == name)
                        return project;
            }
            catch (COMException COMException)
            {
                System.Windows.MessageBox.Show("Could not find or load licprotector COM class. Please contact your IT administration and/or re-install this application.", "License Check Failed", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                System.Diagnostics.Trace.WriteLine("GalroTixLicense: " + COMException);
            }
            return null;
        }

        #endregion

        #region Application stuff (where the easily hackable logic is restricted)

        /// <summary>
        /// Each case tries registry application keys in a fixed order and keeps the first that
        /// yields an existing executable; null means not installed.
        /// </summary>
        static string FindAppPath(GalroTixApplications app)
        {
            switch (app)
            {
                // can use the call to FindAppPathFromRegistry with only one possibility because this is only used as default for the registry which is only available after the installer has run

                case GalroTixApplications.Core:
                    return FindAppPathFromRegistry("core",
                    "core.exe"
                    );

                // Registry key names are case-insensitive, so the first lookup ("Sketch") and the
                // last ("sketch") read the same key and differ only in the executable name they
                // probe.
                case GalroTixApplications.Sketch:
                    var result = FindAppPathFromRegistry("Sketch",
                        "sketchboard.exe"
                        );

                    if (result == null)
                    { //fallback for sketch beta
                        result = FindAppPathFromRegistry("sketchboard",
                            "sketchboard.exe"
                        );
                    }
                    if (result == null)
                    { //fallback for sketch preview
                        result = FindAppPathFromRegistry("sketchboard preview",
                            "sketchboard.exe"
                        );
                    }
                    if (result == null)
                    { //fallback for sketch preview 1
                        result = FindAppPathFromRegistry("sketch preview",
                            "sketch.exe"
                        );
                    }
                    if (result == null)
                    { //fallback for sketch beta
                        result = FindAppPathFromRegistry("sketch",
                            "sketch.exe"
                        );
                    }
                    return result;

                // All three keys probe the same executable name; only the key holding the install
                // path differs.
                case GalroTixApplications.Write:
                    var result2 = FindAppPathFromRegistry("paper",
                            "paper.exe");
                    if (result2 == null) result2 = FindAppPathFromRegistry("paper preview",
                        "paper.exe"
                );
                    if (result2 == null) result2 = FindAppPathFromRegistry("write",
                        "paper.exe"
                );
                    return result2;

                case GalroTixApplications.Capture:
                    var result3 = FindAppPathFromRegistry("capture",
                            "capture.exe");
                    if (result3 == null) result3 = FindAppPathFromRegistry("capture preview",
                        "capture.exe"
                );
                    return result3;

                case GalroTixApplications.Brainstorm:
                    var result1 = FindAppPathFromRegistry("Flow",
                        "pinboard.exe"
                        );

                    if (result1 == null)
                    {
                        result1 = FindAppPathFromRegistry("pinboard",
                            "pinboard.exe"
                            );
                    }

                    if (result1 == null)
                    { //fallback for pinboard preview
                        result1 = FindAppPathFromRegistry("pinboard preview",
                            "pinboard.exe"
                        );
                    }

                    if (result1 == null)
                    { //fallback for brainstorm islands
                        result1 = FindAppPathFromRegistry("brainstorm",
                            "brainstorm.exe"
                            );
                    }

                    return result1;

                // Unlike the other cases, this returns a relative path string, and only when
                // GalroTixAppConfig.GetFullPath gives a non-null result for it.
                case GalroTixApplications.Remote:
                    if (GalroTixAppConfig.GetFullPath(@"..\remote\remote.exe") != null)
                        return @"..\remote\remote.exe";
                    else return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the "Path" value only when it is a non-blank string naming an existing
        /// directory. A missing key, a non-string value or any registry exception gives null.
        /// </summary>
        static string FindAppInstallPathFromRegistry(string applicationKey)
        {
            var vendorKey = "galrotix";
            try
            {
                var installPath = Registry.GetValue($@"HKEY_LOCAL_MACHINE\Software\{vendorKey}\{applicationKey}", "Path", null) as string;
                if (!String.IsNullOrWhiteSpace(installPath) && Directory.Exists(installPath))
                {
                    return installPath;
                }
            }
            catch (Exception)
            {
                //we ignore this because its only relevant during install of the core
            }
            return null;
        }

        /// <summary>
        /// Throws when no executable names are given. Otherwise it joins the install path and each
        /// name with a backslash and returns the first file that exists, so earlier names win.
        /// </summary>
        static string FindAppPathFromRegistry(string applicationKey, params string[] possibleExeFiles)
        {
            if (possibleExeFiles == null || possibleExeFiles.Length == 0)
                throw new ArgumentOutOfRangeException("possibleExeFiles");
            var installPath = FindAppInstallPathFromRegistry(applicationKey);
            if (installPath == null)
                return null;
            foreach (string exeName in possibleExeFiles)
            {
                var fullPath = installPath + @"\" + exeName;
                if (File.Exists(fullPath))
                    return fullPath;
            }
            return null;
        }

        /// <summary>
        /// Returns (ExeFile, Title) pairs for installed applications other than the running one and
        /// Core. If the running application isn't recognized, the lifted comparison with null is
        /// true, so every installed non-Core application is listed.
        /// </summary>
        public static List<Tuple<string, string>> GetAppMenuItems()
        {
            var result = new List<Tuple<string, string>>();
            foreach (var appConfig in _appConfigs)
            {
                if (appConfig.IsInstalled && appConfig.App != GetCurrentApplication())
                {
                    if (appConfig.App != GalroTixApplications.Core)
                        result.Add(new Tuple<string, string>(appConfig.ExeFile, appConfig.Title));
                }
            }
            return result;
        }

        /// <summary>
        /// The tests run in order and the first match wins. For example, a product named "Sketch
        /// Flow" lowercases to "sketch flow" and matches "flow" before "sketch", so it is reported
        /// as Brainstorm. Returns null when the entry assembly has no product attribute or nothing
        /// matches.
        /// </summary>
        static GalroTixApplications? GetCurrentApplication()
        {
            var productAttributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            if (productAttributes.Length == 0)
                return null;
            var productNameLowerCase = ((AssemblyProductAttribute)productAttributes[0]).Product.ToLowerInvariant();
            if (productNameLowerCase.Contains("brainstorm") || productNameLowerCase.Contains("pinboard") || productNameLowerCase.Contains("flow"))
                return GalroTixApplications.Brainstorm;
            if (productNameLowerCase.Contains("sketch"))
                return GalroTixApplications.Sketch;
            if (productNameLowerCase.Contains("write") || productNameLowerCase.Contains("paper"))
                return GalroTixApplications.Write;
            if (productNameLowerCase.Contains("core") || productNameLowerCase.Contains("central"))
                return GalroTixApplications.Core;
            if (productNameLowerCase.Contains("capture"))
                return GalroTixApplications.Capture;
            //note that there is no remote, therefore null is returned.
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Only DataMember properties are written. The contract namespace must stay unchanged for
    /// previously saved files to load.
    /// </summary>
    [DataContract(Namespace = "http://schema.galrotix.com/2014/Licensing")]
    public class LicenseSettings
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Email { get; set; }

        /// <summary>
        /// DataContractSerializer doesn't run the constructor when reading, so after Load this list
        /// is whatever the file contains, assigned through the private setter.
        /// </summary>
        [DataMember]
        public List<string> SerialNumbers { get; private set; }

        public LicenseSettings()
        {
            SerialNumbers = new List<string>();
        }

        /// <summary>
        /// OpenOrCreate followed by SetLength(0) truncates the old file so that a shorter document
        /// leaves no trailing bytes. Any failure, such as a missing folder, is traced and
        /// swallowed.
        /// </summary>
        public void Save()
        {
            try
            {
                using (var stream = new FileStream(GalroTixLicense.LicenseFolder + @"\settings.xml", FileMode.OpenOrCreate))
                {
                    stream.SetLength(0);
                    var serializer = new DataContractSerializer(typeof(LicenseSettings));
                    serializer.WriteObject(stream, this);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
            }
        }

        /// <summary>
        /// Never returns null. A missing file, unreadable XML or an object of another type all give
        /// a new empty LicenseSettings.
        /// </summary>
        public static LicenseSettings Load()
        {
            try
            {
                using (var stream = new FileStream(GalroTixLicense.LicenseFolder + @"\settings.xml", FileMode.Open))
                {
                    var serializer = new DataContractSerializer(typeof(LicenseSettings));
                    return (serializer.ReadObject(stream) as LicenseSettings) ?? new LicenseSettings();
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return new LicenseSettings();
            }
        }
    }
}
