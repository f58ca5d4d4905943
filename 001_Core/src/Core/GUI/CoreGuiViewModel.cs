/*
 * Builds and runs the pen input pipeline behind the main window and exposes it to WPF bindings. A
 * PointDeviceManager is created lazily and fed by a pen provider proxy, a named-pipe provider and
 * server, an optional UDP provider and an optional TUIO server. Provider and mouse-emulator
 * callbacks arrive on other threads and are marshalled through the Dispatcher into the Pens
 * collection of PenViewModel entries, which SortedPens presents. Most boolean and numeric
 * properties mirror live manager settings and are saved to, and restored from, an XML settings
 * file. Calibration hides the window and sets IsCalibrating, which disables start, stop, show and
 * exit, and its completion callback restarts processing.
 */
using Core.Calibration.MultiPatternConfigurator;
using Core.GUI.Tangibles;
using Hardcodet.Wpf.TaskbarNotification;
using InputFramework.DeviceDriver;
using InputFramework.Tangibles;
using mil.conoto;
using mil.PointDeviceServiceLib;
using mil.PointDeviceServiceLib.Anoto;
using mil.PointDeviceServiceLib.EventInjection.Server;
using mil.PointDeviceServiceLib.Server;
using mil.PointDeviceServiceLib.Server.Anoto;
using mil.PointDeviceServiceLib.Server.TUIOServer;
using PenStateLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml.Serialization;
using Telemetry;
using framework = InputFramework.DeviceDriver;
using pm = mil.PointDeviceServiceLib.Interface;

namespace Core.GUI {
    /// <summary>
    /// Inheriting DependencyObject gives the view model the Dispatcher of the thread that created
    /// it, and every pen and emulator callback below uses that Dispatcher to reach the UI thread.
    /// Only one instance may exist; the constructor enforces this through mInstance.
    /// </summary>
    public class CoreGuiViewModel : DependencyObject, INotifyPropertyChanged {

        /// <summary>
        /// Holds the path to the Anoto calibration file we're actually using.
        /// </summary>
        private static string mConfigPath = App.ConfigDirectory + Path.DirectorySeparatorChar + "calibration.pcf.xml";
        /// <summary>
        /// Holds the path to an already available setup file to reuse the layout.
        /// </summary>
        private static string mSetupConfigPath = App.ConfigDirectory + Path.DirectorySeparatorChar + "screensetup.scf.xml";
        /// <summary>
        /// Path to the file consisting of the user setting to be used as initial 
        /// setup
        /// </summary>
        private static string mSettingsSavePath = App.ConfigDirectory + Path.DirectorySeparatorChar + "mouseDriverSettings.xml";
        /// <summary>
        /// Path of the directory the CoreGUI is located at
        /// </summary>
        private static string mCalibWorkingDirectory = System.Windows.Forms.Application.StartupPath + Path.DirectorySeparatorChar;

        /// <summary>
        /// Path to the file consisting of the user setting to be used as initial 
        /// setup for the T31_1 PAPER keyboard
        /// </summary>
        private static string mT31_1_KeyboardConfigPath = System.Windows.Forms.Application.StartupPath + Path.DirectorySeparatorChar + "Tangibles" + Path.DirectorySeparatorChar + "T31_1_Keyboard" + Path.DirectorySeparatorChar + "calibration.pcf.xml";

        /// <summary>
        /// Holds the name of the pdf with the help file
        /// </summary>
        private static String mHelpFile = System.Windows.Forms.Application.StartupPath + Path.DirectorySeparatorChar + "Help" + Path.DirectorySeparatorChar + "w-all_user_manual.pdf";

        /// <summary>
        /// Assigned once in the constructor; a second construction throws before overwriting it, so
        /// Instance always returns the first view model.
        /// </summary>
        private static CoreGuiViewModel mInstance;

        /// <summary>
        /// Holds the default behavior for classic mode for the number of devices to restrict input from
        /// </summary>
        public static int mClassicModeDeviceRestriction = 3;

        /// <summary>
        /// Holds list of board patterns that are allowed to use with Anoto IR Board version.
        /// These segments must be located within the first 32x32 spot grid.
        /// </summary>
        private static List<string> mAnotoBoardPatterns = new List<string> { "1582.22.0.100", "1582.22.0.101", "1582.22.0.102", "1582.22.0.103", "1582.22.0.104", "1582.22.0.105" };
        /// <summary>
        /// IsSupportedCalibrationFile uses this list instead of mAnotoBoardPatterns when
        /// UseExtendedPatterns is true; every calibrated area's page address must appear in the
        /// chosen list.
        /// </summary>
        private static List<string> mAnotoBoardPatternsExtendedNotation = new List<string> { "1582.22.0.0" };


        /// <summary>
        /// Null until Initialize creates it. DoStart and TryRestart test it to choose between full
        /// initialization and a configuration reload, and the debug and recorder windows refuse to
        /// open while it is null.
        /// </summary>
        private AnotoPointDeviceProviderProxy mAnotoProvider;
        /// <summary>
        /// Created at the top of Initialize. While it is null, the mouse-related getters return
        /// fixed defaults and their setters do nothing and raise no change notification.
        /// </summary>
        private PointDeviceManager mPointDeviceManager;
        /// <summary>
        /// Receives the Pens collection in the constructor; Pens has a private setter and is never
        /// replaced, so the manager keeps seeing the same collection.
        /// </summary>
        private OverlayManager mOverlayAndNotificationManager;

        /// <summary>
        /// IsPro selects pro or classic mode and the pen limit in CheckClassicRestriction; Screens
        /// feeds MaxNumberOfScreens and IsUnlimited.
        /// </summary>
        private Licensing.CoreLicenseConfiguration mLicenseConfiguration = Licensing.GalroTixLicense.CoreConfig;

        /// <summary>
        /// A predicate to inject events from anoto pen manager into the UI thread
        /// can be stored, because it's always the same.
        /// </summary>
        private Action<TrackingEventArgs> mAnotoPenManagerPenDragAction;

        /// <summary>
        /// Reference to the main window
        /// </summary>
        private MainGui mView;

        /// <summary>
        /// Backing fields for the notifying properties below. Tangible menu and extended patterns
        /// start enabled, the rest disabled, and LoadSettings may overwrite them from the settings
        /// file.
        /// </summary>
        private bool mIsCalibrating = false;
        private bool mNoCalibrationFile = false;
        private bool mIsRunning = false;
        private bool mIsTangibleModuleAvailable = false;
        private bool mIsTangibleMenuEnabled = true;
        private bool mIsCurveDialEnabled = false;
        private bool mIsDebugConsoleEnabled = false;
        private bool mUseTUIO = false;
        private bool mUseExtendedPatterns = true;

        /// <summary>
        /// Reference to debug window object if it is currently opened
        /// </summary>
        private DebugWindow mDebugWindow;
        /// <summary>
        /// Follows the same lifetime as mDebugWindow: set when the window opens and cleared by its
        /// Closed handler, so only one recorder window exists at a time.
        /// </summary>
        private RecorderWindow mEventRecorderWindow;
        /// <summary>
        /// Stays null until LoadSettings runs inside Initialize, which then leaves either a
        /// deserialized or a default instance. SaveSettings dereferences it, so it depends on
        /// Initialize having run.
        /// </summary>
        private MouseDriverSettings mSettings;

        /// <summary>
        /// Raised on the UI thread by CheckClassicRestriction each time a connecting pen is
        /// disabled because the classic-mode limit was exceeded.
        /// </summary>
        public event EventHandler MaxNumberOfDevicesReached;

        /// <summary>
        /// Command backing fields; each command is built on the first read of its property and
        /// reused afterwards.
        /// </summary>
        private RelayCommand _commandStart;
        private RelayCommand _commandStop;
        private RelayCommand _commandOpenHelp;
        private RelayCommand _commandStartCalibration;
        private RelayCommand _commandTerminate;
        private RelayCommand _commandShow;
        private RelayCommand _commandHide;
        private RelayCommand _commandOpenDebugWindow;
        private RelayCommand _commandOpenEventRecorderWindow;
        private RelayCommand _commandScanForPens;

        /// <summary>
        /// Timer to update the event per second estimation.
        /// </summary>
        private DispatcherTimer _updateEventRateTimer = new DispatcherTimer();

        internal static CoreGuiViewModel Instance {
            get {
                return mInstance;
            }
        }

        internal static string ConfigDirectory {
            get {
                return App.ConfigDirectory;
            }
        }

        /// <summary>
        /// Runs the startup sequence: probe the config folder, claim the singleton, set up the
        /// sorted pen list and overlay manager, then start processing and show the window only when
        /// calibration is missing.
        /// </summary>
        public CoreGuiViewModel() {
            // Runs before the singleton check, so even a rejected second construction still probes
            // the folder and may show its message box.
            CheckConfigurationDirectory();

            if (mInstance != null) {
                throw new InvalidOperationException("CoreGuiViewModel can only be create a single time!");
            }
            mInstance = this;

            mAnotoPenManagerPenDragAction = OnAnotoPenManager_PenDrag_InUIThread;
            Pens = new System.Collections.ObjectModel.ObservableCollection<PenViewModel>();
            // SortedPens is the default collection view of Pens, so the sort descriptions added
            // below apply to that default view.
            SortedPens = CollectionViewSource.GetDefaultView(Pens);

            // Sort pens by deactivation status and connection status:
            SortedPens.SortDescriptions.Add(new SortDescription("IsDisabled", ListSortDirection.Ascending));
            // The first key puts enabled pens (IsDisabled false) before disabled ones; the second
            // key puts connected pens first within each group. For example, a connected enabled
            // pen sorts before a disconnected enabled pen, which sorts before any disabled pen.
            SortedPens.SortDescriptions.Add(new SortDescription("IsConnected", ListSortDirection.Descending));
            // Must come after Pens is assigned, because the overlay manager is handed that
            // collection.
            mOverlayAndNotificationManager = new OverlayManager(Pens);
            NoCalibrationFile = !IsConfigFilePresent();
            // At this point IsRunning and IsCalibrating are both still false, so construction
            // always starts processing and runs Initialize, even when no calibration file exists.
            if (CanStart())
                DoStart();
            if (NoCalibrationFile)
                DoShowMainGui();
        }

        /// <summary>
        /// Makes sure the configuration folder exists and is writable. A missing folder is created
        /// with an added access rule for the built-in Users group; a throwaway file is then written
        /// and deleted to prove write access. Any exception becomes a message box instead of
        /// propagating.
        /// </summary>
        private static void CheckConfigurationDirectory() {
            String message = "";
            try {
                if (!Directory.Exists(ConfigDirectory)) {
                    SecurityIdentifier builtinUsers = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                    var info = Directory.CreateDirectory(ConfigDirectory);
                    var directorySecurity = info.GetAccessControl();
                    // InheritOnly together with ContainerInherit and ObjectInherit means the
                    // Modify right is inherited by files and subfolders created inside, but is not
                    // applied to the folder entry itself.
                    var accessRule = new FileSystemAccessRule(builtinUsers, FileSystemRights.Modify, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.InheritOnly, AccessControlType.Allow);
                    directorySecurity.ModifyAccessRule(AccessControlModification.Add, accessRule, out _);
                    info.SetAccessControl(directorySecurity);
                }

                // This write-and-delete probe runs whether or not the folder was just created, so
                // missing permissions on an existing folder are also reported.
                using ( StreamWriter test = File.CreateText(ConfigDirectory + Path.DirectorySeparatorChar + "test.txt"))
                    test.WriteLine("test");
                File.Delete(ConfigDirectory + Path.DirectorySeparatorChar + "test.txt");
            } catch (Exception ex) {
                message = "Could not access calibration directory. \n\nError message:\n" + ex.Message;
            }
            // An empty message means the probe succeeded; on failure the constructor continues
            // after the user dismisses the box, and only calibration is expected to be affected.
            if (message != "")
                MessageBox.Show(message + "\nYou will not be able to calibrate the screen.\n\n" +
                    "Please open and inspect the main configuration file '" +
                    AppDomain.CurrentDomain.SetupInformation.ConfigurationFile +
                    "' or make sure that the current user has access permission to the folder '" +
                    ConfigDirectory + "'", "Jalnezo Central: No access to calibration files", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// One entry per pen id seen since startup; disconnect only marks an entry, so reconnecting
        /// pens find their old entry again.
        /// </summary>
        public ObservableCollection<PenViewModel> Pens {
            get;
            private set;
        }

        public ICollectionView SortedPens {
            get;
            private set;
        }

        public Boolean IsCalibrating {
            get {
                return mIsCalibrating;
            }
            set {
                if (mIsCalibrating != value) {
                    mIsCalibrating = value;
                    RaisePropertyChanged("IsCalibrating");
                }
            }
        }

        public Boolean NoCalibrationFile {
            get {
                return mNoCalibrationFile;
            }
            set {
                if (mNoCalibrationFile != value) {
                    mNoCalibrationFile = value;
                    RaisePropertyChanged("NoCalibrationFile");
                }
            }
        }

        public Boolean IsRunning {
            get {
                return mIsRunning;
            }
            set {
                if (mIsRunning != value) {
                    mIsRunning = value;
                    RaisePropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// Reports false until the manager exists. Before that the setter is ignored without a
        /// notification, which is why DoStart raises PropertyChanged for this and the right-mouse
        /// properties after starting.
        /// </summary>
        public bool IsMouseEnabled {
            get {
                return (mPointDeviceManager != null && mPointDeviceManager.IsMouseEmulationEnabled);
            }

            set {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.IsMouseEmulationEnabled = value;
                    RaisePropertyChanged("IsMouseEnabled");
                }
            }
        }

        /// <summary>
        /// Unlike IsMouseEnabled, this reports true before the manager exists, so the UI shows
        /// right-click emulation as on until real values are available.
        /// </summary>
        public bool IsRightMouseClickEnabled {
            get {
                /// If PointDeviceManger not initialize yet,
                /// right mouse emulating is enabled per default
                if (mPointDeviceManager == null)
                    return true;

                return mPointDeviceManager.EmulateRightMouseButton;
            }

            set {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.EmulateRightMouseButton = value;
                    RaisePropertyChanged("IsRightMouseClickEnabled");
                }
            }
        }

        /// <summary>
        /// Before the manager exists the UI sees a threshold of 2; afterwards the manager's
        /// tolerance is truncated to int.
        /// </summary>
        public int RightMouseThreshold {
            get {
                if (mPointDeviceManager != null)
                    return (int)(mPointDeviceManager.RightMouseTolerance);

                return 2;
            }

            set {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.RightMouseTolerance = value;
                    RaisePropertyChanged("RightMouseThreshold");
                }
            }
        }

        /// <summary>
        /// Expressed in milliseconds. Before the manager exists 1000 is shown; afterwards the
        /// manager's TimeSpan is converted, so 1.5 seconds reads as 1500.
        /// </summary>
        public int RightMouseTimeout {
            get {
                if (mPointDeviceManager != null)
                    return (int)(mPointDeviceManager.RightMouseButtonEmulationTimeout.TotalMilliseconds);

                return 1000;
            }

            set {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.RightMouseButtonEmulationTimeout = TimeSpan.FromMilliseconds(value);
                    RaisePropertyChanged("RightMouseTimeout");
                }
            }
        }

        /// <summary>
        /// Reports true before the manager exists; the setter has effect only after Initialize.
        /// </summary>
        public bool IsUsingTouchEmulation {
            get {
                if (mPointDeviceManager == null)
                    return true;

                return mPointDeviceManager.UseTouchEmulation;
            }

            set {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.UseTouchEmulation = value;
                    RaisePropertyChanged("IsUsingTouchEmulation");
                }
            }
        }

        /// <summary>
        /// The setter only takes effect while touch emulation is enabled; otherwise the value is
        /// dropped without notification. LoadSettings therefore sets IsUsingTouchEmulation first,
        /// so a saved true value for this setting can apply.
        /// </summary>
        public bool AllowMultiDeviceMouseEmulation {
            get {
                if (mPointDeviceManager == null)
                    return false;

                return mPointDeviceManager.AllowMultiDeviceMouseEmulation;
            }

            set {
                if (mPointDeviceManager != null && mPointDeviceManager.UseTouchEmulation) {
                    mPointDeviceManager.AllowMultiDeviceMouseEmulation = value;
                    RaisePropertyChanged("AllowMultiDeviceMouseEmulation");
                }
            }
        }

        /// <summary>
        /// True only on the Windows NT platform at version 6.2.9200 or later; any other platform,
        /// or an earlier version, gives false.
        /// </summary>
        public bool CanUseTouchEmulation {
            get {
                Version minOSWin8 = new Version(6, 2, 9200, 0);

                if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
                    if (Environment.OSVersion.Version >= minOSWin8) {
                        return true;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// True, if tangible UI events are used to open a tangible UI
        /// </summary>
        public Boolean IsTangibleMenuEnabled {
            get {
                return mIsTangibleMenuEnabled;
            }

            set {
                if (mIsTangibleMenuEnabled != value) {
                    mIsTangibleMenuEnabled = value;
                    RaisePropertyChanged("IsTangibleMenuEnabled");
                }
            }
        }

        /// <summary>
        /// True if a valid tangible UI module was loaded
        /// You should be allow to change this property because IsTangibleMenuEnabled in combination
        /// with IsTangibleModuleAvailable decides, whether or not TUI events are handled
        /// </summary>
        public Boolean IsTangibleModuleAvailable {
            get {
                return mIsTangibleModuleAvailable;
            }

            set {
                if (mIsTangibleModuleAvailable != value) {
                    mIsTangibleModuleAvailable = value;
                    RaisePropertyChanged("IsTangibleModuleAvailable");
                }
            }
        }

        public Boolean UseTUIO {
            get {
                return mUseTUIO;
            }

            set {
                if (mUseTUIO != value) {
                    mUseTUIO = value;
                    RaisePropertyChanged("UseTUIO");
                }
            }
        }

        public Boolean UseExtendedPatterns {
            get {
                return mUseExtendedPatterns;
            }

            set {
                if (mUseExtendedPatterns != value) {
                    mUseExtendedPatterns = value;
                    RaisePropertyChanged("UseExtendedPatterns");
                }
            }
        }
        /// <summary>
        /// True, if the Debug Console is enabled
        /// </summary>
        public Boolean IsDebugConsoleEnabled {
            get {
                return mIsDebugConsoleEnabled;
            }

            set {
                if (mIsDebugConsoleEnabled != value) {
                    mIsDebugConsoleEnabled = value;
                    RaisePropertyChanged("IsDebugConsoleEnabled");
                }
            }
        }

        public Boolean IsCurveDialEnabled {
            get {
                return mIsCurveDialEnabled;
            }

            set {
                if (mIsCurveDialEnabled != value) {
                    mIsCurveDialEnabled = value;
                    RaisePropertyChanged("IsCurveDialEnabled");
                }
            }
        }

        /// <summary>
        /// Constant false, so MaxNumberOfScreens comes from the license, VersionString never uses
        /// the board text, and IsSupportedCalibrationFile accepts every file.
        /// </summary>
        public Boolean IsAnotoBoardVersion {
            get {
                return false;
            }
        }

        public Boolean IsProMode {
            get {
                return mLicenseConfiguration.IsPro;
            }
        }

        public Boolean IsClassicMode {
            get {
                return !IsProMode;
            }
        }

        /// <summary>
        /// Returns the license screen count unless IsAnotoBoardVersion is true, in which case 2 is
        /// returned.
        /// </summary>
        public Int32 MaxNumberOfScreens {
            get {
                if (IsAnotoBoardVersion)
                    return 2;
                return mLicenseConfiguration.Screens;
            }
        }

        /// <summary>
        /// A license with 99 or more screens counts as unlimited; DoStartCalibration passes 0 to
        /// the calibrator in that case.
        /// </summary>
        public Boolean IsUnlimited {
            get {
                return mLicenseConfiguration.Screens >= 99;
            }
        }

        /// <summary>
        /// Builds the label shown for the license. For example, a pro license with 4 screens gives
        /// "pro.04" and a classic one with 12 gives "classic.12"; an unlimited license replaces the
        /// prefix entirely and yields just "unlimited".
        /// </summary>
        public String VersionString {
            get {
                String versionString = "";
                if (IsProMode)
                    versionString = "pro.";
                else
                    versionString = "classic.";
                if (IsAnotoBoardVersion)
                    versionString = "anoto live board";
                else if (IsUnlimited)
                    versionString = "unlimited";
                else
                    versionString += string.Format("{0:d2}", MaxNumberOfScreens);

                return versionString;
            }
        }

        /// <summary>
        /// Reads the manager without a null check, so it may only be used after Initialize;
        /// TryOpenEventRecorderWindow guarantees this by first requiring mAnotoProvider.
        /// </summary>
        public EventRecorder EventRecorder {
            get {
                return mPointDeviceManager.Recorder;
            }
        }

        /// <summary>
        /// CanStart and CanStop are re-evaluated by the command, so Start is disabled while running
        /// or calibrating and Stop only while running and not calibrating.
        /// </summary>
        public ICommand StartMouse {
            get {
                if (_commandStart == null)
                    _commandStart = new RelayCommand(p => DoStart(), p => CanStart());

                return _commandStart;
            }
        }

        public ICommand StopMouse {
            get {
                if (_commandStop == null)
                    _commandStop = new RelayCommand(p => DoStop(), p => CanStop());

                return _commandStop;
            }
        }

        public ICommand Help {
            get {
                if (_commandOpenHelp == null)
                    _commandOpenHelp = new RelayCommand(p => DoOpenHelp(), p => CanOpenHelp());

                return _commandOpenHelp;
            }
        }

        /// <summary>
        /// The command is disabled while a calibration is in progress, which keeps a second
        /// calibrator from being launched.
        /// </summary>
        public ICommand Calibrate {
            get {
                if (_commandStartCalibration == null)
                    _commandStartCalibration = new RelayCommand(p => DoStartCalibration(), p => CanStartCalibration());

                return _commandStartCalibration;
            }
        }
        /// <summary>
        /// The user is asked whether Jalnezo Central has to finish 
        /// </summary>
        public ICommand Terminate {
            get {
                if (_commandTerminate == null)
                    _commandTerminate = new RelayCommand(p => DoTerminate("noMessageBox" == p as string), p => CanExit());

                return _commandTerminate;
            }
        }
        /// <summary>
        /// Show the main window
        /// </summary>
        public ICommand ShowMainGui {
            get {
                if (_commandShow == null)
                    _commandShow = new RelayCommand(p => DoShowMainGui(), p => CanShowMainGui());

                return _commandShow;
            }
        }

        /// <summary>
        /// Hide the main window
        /// </summary>
        public ICommand HideMainGui {
            get {
                if (_commandHide == null)
                    _commandHide = new RelayCommand(p => DoHideMainGui(), p => CanHideMainGui());

                return _commandHide;
            }
        }

        public ICommand OpenDebugWindow {
            get {
                if (_commandOpenDebugWindow == null)
                    _commandOpenDebugWindow = new RelayCommand(p => TryOpenDebugWindow());
                return _commandOpenDebugWindow;
            }
        }

        public ICommand OpenEventRecorderWindow {
            get {
                if (_commandOpenEventRecorderWindow == null)
                    _commandOpenEventRecorderWindow = new RelayCommand(p => TryOpenEventRecorderWindow());
                return _commandOpenEventRecorderWindow;
            }
        }

        public ICommand ScanForPens {
            get {
                // Same lazy creation as the other commands, written with the null-coalescing
                // operator; also always enabled.
                return _commandScanForPens ?? (_commandScanForPens = new RelayCommand(p => OpenPenPairingWindow()));
            }
        }

        /// <summary>
        /// Raised to notify derived classes that a property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised to notify derived classes that a PropertyChanged event should be raised.
        /// </summary>
        /// <param name="property">The name of the property that changed.</param>
        private void RaisePropertyChanged(string property) {
            // Raised on whatever thread the setter runs; the pen callbacks below only touch
            // view-model state inside Dispatcher calls.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        /// <summary>
        /// Public entry points that apply the same guards as the commands, so calling them while
        /// calibrating or in the wrong state does nothing.
        /// </summary>
        public void Start() {
            if (CanStart())
                DoStart();
        }

        public void Stop() {
            if (CanStop())
                DoStop();
        }

        /// <summary>
        /// Creates the whole pipeline once: manager, settings, providers, servers, event
        /// subscriptions, tangibles and the rate timer. It is called from DoStart or TryRestart
        /// only while mAnotoProvider is null.
        /// </summary>
        private void Initialize() {
            mPointDeviceManager = new PointDeviceManager("<POINT_DEVICE_LICENSE_KEY>");
            // Settings must be loaded after the manager exists, so their setters reach it, and
            // before the provider and TUIO setup below, which read UseExtendedPatterns and UseTUIO
            // from the loaded file.
            LoadSettings(mSettingsSavePath);

            // Classic licenses turn on the device restriction and disable offscreen events;
            // CheckClassicRestriction then fills AllowedDevices pen by pen.
            if (!mLicenseConfiguration.IsPro) {
                mPointDeviceManager.HasRestrictedNumberOfDevices = true;
                mPointDeviceManager.SupportOffscreenEvents = false;
            }


            // Create and add providers

            try {
                // A missing calibration file gives the provider a null path rather than stopping
                // initialization.
                String configFile = File.Exists(mConfigPath) ? mConfigPath : null;
                // A file rejected by IsSupportedCalibrationFile is treated like a missing one, and
                // NoCalibrationFile is set so the UI asks for recalibration.
                if (configFile != null && !IsSupportedCalibrationFile(configFile)) {
                    configFile = null;
                    NoCalibrationFile = true;
                    MessageBox.Show("The screen calibration stored on this computer is invalid. Please re-calibrate the screen.", "Jalnezo Central: Loading error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                mAnotoProvider = new AnotoPointDeviceProviderProxy(mPointDeviceManager, configFile);
                mAnotoProvider.UseExtendedPatterns = UseExtendedPatterns;
            } catch (COMException) {
                MessageBox.Show("Cannot start Jalnezo Central. The external component 'Anoto SPCD' is missing or broken. " +
                        "Try to reinstall the Jalnezo Central to fix this problem.", "Jalnezo Central: Fatal Error", MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown();
                return;
            }

            /// always add named pipe provider to be able to communicate with Jalnezo Central
            try {
                // A failure of the named-pipe provider only produces a warning; initialization
                // continues with the remaining providers.
                mPointDeviceManager.AddProvider(new NamedPipeProvider());
            } catch (Exception) {
                MessageBox.Show("Error starting event injection service. This might effect remote connections, but you still will be able to use the wall on this computer", "Jalnezo Central: Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Now we want to setup the UDP receiver and named pipe server.
            try {
                // Runs only when the settings enable it. An unparsable host string makes
                // IPAddress.Parse throw FormatException, which the general catch turns into the
                // same warning.
                if (mSettings.UseUDPReceiver) {
                    this.mPointDeviceManager.AddProvider(new PointDeviceService.UDPProvider.UDPPointDeviceProvider(this.mSettings.UDPReceiverPort, IPAddress.Parse(this.mSettings.UDPReceiverHost)));
                }
            } catch (Exception) {
                MessageBox.Show("Error starting UDP receiver. This might effect remote connections, but you still will be able to use the wall on this computer", "Jalnezo Central: Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            // Added outside any try block, so an exception here leaves Initialize and reaches the
            // caller.
            mPointDeviceManager.AddServer(new NamedPipeServer());

            // The TUIO server is only created when the loaded settings enable it; changing UseTUIO
            // later does not add or remove it here.
            if (UseTUIO) {
                InitializeTUIO();
            }

            // These handlers are called by the provider on its own thread, which is why each one
            // dispatches to the UI thread before touching Pens.
            mAnotoProvider.PenConnect += new ConnectEvent(OnAnotoPenManager_PenConnect);
            mAnotoProvider.PenDisconnect += new DisconnectEvent(OnAnotoPenManager_PenDisconnect);
            mAnotoProvider.PenRawDown += new PenRawEventDown(OnAnotoPenManager_PenDown);
            mAnotoProvider.PenRawUp += new PenRawEventUp(OnAnotoPenManager_PenUp);
            mAnotoProvider.PenRawDrag += new PenRawEventDrag(OnAnotoPenManager_PenDrag);
            mAnotoProvider.PenBatteryWarning += new LowBatteryEvent(OnAnotoPenManager_PenBatteryWarning);

            // The manager's processed-event callback and the three right-mouse emulator events
            // drive the per-pen indicators CannotEmulateMouse, WaitForRightMouse and
            // RightMouseIsPressed.
            mPointDeviceManager.EventProcessed += OnPointDeviceManager_EventProcessed;
            mPointDeviceManager.MouseEmulator.RightMouseEmulationStarted += OnMouseEmulator_RightMouseEmulationStarted;
            mPointDeviceManager.MouseEmulator.RightMouseEmulationEmitted += OnMouseEmulator_RightMouseEmulationEmitted;
            mPointDeviceManager.MouseEmulator.RightMouseEmulationCanceled += OnMouseEmulator_RightMouseEmulationCanceled;
            mPointDeviceManager.MouseEmulator.MouseMove += OnMouseEmulator_MouseMove;

            // Only a FileNotFoundException is handled; it switches both tangible flags off, so
            // HandleTuiEvent is never reached. Other exceptions propagate out of Initialize.
            try {
                InitializeTangibles();
            } catch (FileNotFoundException) {
                // Editable TUI configuration wasn't found => editable TUIs are not available
                IsTangibleModuleAvailable = false;
                IsTangibleMenuEnabled = false;
            }

            // Finaly, start the update timer.
            _updateEventRateTimer.Interval = TimeSpan.FromSeconds(1);
            // The timer runs on the Dispatcher thread, so OnUpdateEventRateTimer can read Pens
            // without marshalling; it starts only after mAnotoProvider exists, which the tick
            // handler relies on.
            _updateEventRateTimer.Tick += OnUpdateEventRateTimer;
            _updateEventRateTimer.Start();
        }

        /// <summary>
        /// Initializes TUIO by creating a TUIO server object
        /// </summary>
        private void InitializeTUIO() {
            // Computes the bounding rectangle of all monitors, starting from the primary screen,
            // and hands it to a TUIO server created from the saved host and port.
            System.Drawing.Rectangle bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            ScreenGeometry fullScreenArea = new ScreenGeometry(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
            foreach (var screen in System.Windows.Forms.Screen.AllScreens) {
                // Right and bottom edges are computed before X and Y move, because Width and
                // Height are then rebuilt from the new origin. Example: primary at 0,0 sized
                // 1920x1080 plus a screen at -1280,0 sized 1280x1024 gives right 1920, bottom
                // 1080, X -1280, Width 3200, Height 1080.
                int right = Math.Max(fullScreenArea.X + fullScreenArea.Width, screen.Bounds.Right);
                int bottom = Math.Max(fullScreenArea.Y + fullScreenArea.Height, screen.Bounds.Bottom);
                fullScreenArea.X = Math.Min(fullScreenArea.X, screen.Bounds.X);
                fullScreenArea.Y = Math.Min(fullScreenArea.Y, screen.Bounds.Y);
                fullScreenArea.Width = right - fullScreenArea.X;
                fullScreenArea.Height = bottom - fullScreenArea.Y;
            }

            TUIOServer tuioListener = new TUIOServer(mSettings.TUIOHost, mSettings.TUIOPort);
            tuioListener.ScreenBounds = fullScreenArea;
            // Registered as a server of the manager, like the named-pipe server, once per
            // Initialize.
            mPointDeviceManager.AddServer(tuioListener);
        }
        /// <summary>
        /// Loads tangibel user interfaces which are placed on the wall
        /// </summary>
        private void InitializeTangibles() {
            // Registers one tangible under its pattern name with its calibration path and handler;
            // IsTangibleModuleAvailable becomes true only when this call does not throw.
            TUIManager.GetInstance().AddTangible("TUI_PATTERN_31_PAGE_1", mT31_1_KeyboardConfigPath, new T31_1_TUIHandlerManager("TUI_PATTERN_31_PAGE_1"));
            IsTangibleModuleAvailable = true;
        }

        private bool CanStart() {
            return (IsRunning == false && IsCalibrating == false);
        }

        /// <summary>
        /// First call builds everything through Initialize; later calls reuse the objects and only
        /// reload the calibration when the file exists, keeping the old configuration otherwise.
        /// </summary>
        private void DoStart() {
            // if manager was never started we need to create all objects...
            if (mAnotoProvider == null) {
                Initialize();
            }
            // else: manager already exists => just start processing
            else {
                if (File.Exists(mConfigPath)) {
                    mAnotoProvider.ReloadConfiguration(mConfigPath);
                }
            }

            // Start is called unconditionally here, unlike TryRestart, which first checks
            // IsStarted.
            mPointDeviceManager.Start();
            IsRunning = true;

            // Notifies bindings that these values now come from the manager instead of the
            // null-manager defaults.
            RaisePropertyChanged("IsMouseEnabled");
            RaisePropertyChanged("IsRightMouseClickEnabled");
            RaisePropertyChanged("RightMouseThreshold");
            RaisePropertyChanged("RightMouseTimeout");
        }

        /// <summary>
        /// Start the manager, but only if configuration exists
        /// </summary>
        /// <returns>True, if the manager is running after the attempt. False, either if the configuration was not present or if starting failed.</returns>
        private bool TryRestart() {
            // Refuses to start without a calibration file and swallows every exception, returning
            // false. When the file is present it either initializes or reloads it, starts the
            // manager only if it is not already started, and reports IsRunning.
            try {
                if (!IsConfigFilePresent()) {
                    return false;
                }
                // if manager was never started we need to create all objects...
                if (mAnotoProvider == null) {
                    Initialize();
                }
                // else: manager already exists => just restart processing
                else {
                    mAnotoProvider.ReloadConfiguration(mConfigPath);
                }

                if (!mPointDeviceManager.IsStarted) {
                    mPointDeviceManager.Start();
                }
                IsRunning = true;

                RaisePropertyChanged("IsMouseEnabled");
                RaisePropertyChanged("IsRightMouseClickEnabled");
                RaisePropertyChanged("RightMouseThreshold");
                RaisePropertyChanged("RightMouseTimeout");
                return IsRunning;
            } catch {
                return false;
            }
        }

        private bool CanStop() {
            return (IsRunning == true && IsCalibrating == false);
        }

        /// <summary>
        /// IsRunning is cleared only if Stop returns normally; if Stop throws, the exception is
        /// only traced and IsRunning stays true.
        /// </summary>
        private void DoStop() {
            try {
                if (mPointDeviceManager != null) {
                    mPointDeviceManager.Stop();
                }

                IsRunning = false;
            } catch (Exception e) {
                Trace.WriteLine("An error occured during stopping the core. Exception: " + e);
            }
        }

        private bool CanStartCalibration() {
            return (IsCalibrating == false);
        }

        /// <summary>
        /// Configures a CalibrationController with the calibration and config paths and the license
        /// limits, hides the window and marks calibration as running. Completion is reported
        /// asynchronously through OnCalibrationProcessFinished; any exception while starting
        /// reverts the state and tries to restart input.
        /// </summary>
        private void DoStartCalibration() {
            try {
                CalibrationController controller = new CalibrationController();

                controller.ScreenCalibrationPath = mConfigPath;
                controller.UseExtendedPatterns = UseExtendedPatterns;
                // Unlimited licenses (99 or more screens) are passed as 0 instead of the raw
                // count.
                controller.MaxNumberOfScreens = MaxNumberOfScreens >= 99 ? 0 : MaxNumberOfScreens;
                controller.ConfigurationDirectory = ConfigDirectory;

                controller.SkipStartupDialog = true;

                // An existing screen setup file is passed on so the calibrator can reuse its
                // layout; otherwise ScreenSetupPath is left unset.
                if (IsSetupFilePresent()) {
                    controller.ScreenSetupPath = mSetupConfigPath;
                }

                // Hiding first also saves settings while processing still runs, before
                // IsCalibrating disables the show, start, stop and exit commands.
                DoHideMainGui();
                IsCalibrating = true;
                controller.Start(OnCalibrationProcessFinished);
            } catch (Exception e) {
                // Undo the calibration state before showing the window again, so its commands are
                // enabled, then restart input if the guards allow it.
                IsCalibrating = false;
                DoShowMainGui();
                MessageBox.Show("Could not start the screen calibration: " + e.Message, "Jalnezo Central: Calibration error", MessageBoxButton.OK, MessageBoxImage.Error);
                if (CanStart())
                    DoStart();
            }
        }

        /// <summary>
        /// Called when the configurator process completes
        /// </summary>
        private void OnCalibrationProcessFinished() {
            // be sure to call in UI thread!
            Dispatcher.Invoke(() => {
                // The window is shown before IsCalibrating is cleared; TryRestart reloads the new
                // calibration or initializes for the first time, and its result is ignored.
                // NoCalibrationFile is refreshed last so it reflects whether the calibrator
                // produced a file.
                DoShowMainGui();
                IsCalibrating = false;
                TryRestart();
                NoCalibrationFile = !IsConfigFilePresent();
            });
        }

        private void DoOpenHelp() {
            try {
                // The help file is opened by launching the Windows shell executable with the file
                // path through ProcessAsUser; any failure shows a message instead.
                ProcessAsUser.Launch(Environment.GetFolderPath(Environment.SpecialFolder.Windows) + "\\explorer.exe " + mHelpFile);
            } catch {
                MessageBox.Show("Could not open help file '" + mHelpFile + "'. You can also refer to our website: http://jalnezo.example for further instructions.", "Error loading help");
            }
        }

        /// <summary>
        /// The help command is disabled while the help file does not exist.
        /// </summary>
        private bool CanOpenHelp() {
            return System.IO.File.Exists(mHelpFile);
        }

        private bool IsConfigFilePresent() {
            return File.Exists(mConfigPath);
        }

        private bool IsSetupFilePresent() {
            return File.Exists(mSetupConfigPath);
        }

        /// <summary>
        /// Opens at most one debug window. It needs the provider, so it refuses while Initialize
        /// has not created one.
        /// </summary>
        private void TryOpenDebugWindow() {
            if (mDebugWindow == null) {
                if (mAnotoProvider == null) {
                    MessageBox.Show("Can't open Debug Console.\nMaybe there is no calibration file present. Please calibrate first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                mDebugWindow = new DebugWindow(mAnotoProvider);
                mDebugWindow.Show();
                // Clearing the field on Closed lets a later call create a fresh window instead of
                // reusing the closed one.
                mDebugWindow.Closed += (a, s) => { mDebugWindow = null; };
            }
        }

        private void TryOpenEventRecorderWindow() {
            if (mEventRecorderWindow == null) {
                if (mAnotoProvider == null) {
                    MessageBox.Show("Can't open Event Recorder.\nMaybe there is no calibration file present. Please calibrate first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // A non-null mAnotoProvider means Initialize already created the manager, so
                // reading EventRecorder cannot hit a null manager here.
                mEventRecorderWindow = new RecorderWindow(EventRecorder);
                mEventRecorderWindow.Show();
                mEventRecorderWindow.Closed += (a, s) => { mEventRecorderWindow = null; };
            }
        }

        /// <summary>
        /// If there is no active calibration, app can be closed
        /// </summary>
        /// <returns></returns>
        private bool CanExit() {
            return IsCalibrating == false;
        }

        /// <summary>
        /// Shows a Yes-No message box, after click on Yes button... 
        /// 1. finish main window
        /// 2. finish manager
        /// 3. finish application
        /// , otherwise do nothing. Pen input and mouse emulation will be disabled.
        /// </summary>
        private void DoTerminate(bool? doNotShowMessageBox = null) {
            // A true argument skips the dialog; null or false requires the user to answer Yes.
            // Answering No leaves everything running.
            if ((doNotShowMessageBox != null && (bool)doNotShowMessageBox) || 
                MessageBoxResult.Yes == MessageBox.Show("Are you sure to terminate Jalnezo Central?\n" + 
                    "Pen input and mouse emulation will be disabled.",
                    "Terminate Jalnezo Central?", MessageBoxButton.YesNo, MessageBoxImage.Question)) {

                try {
                    // DoHideMainGui runs while IsRunning is still true, so settings are saved
                    // before DoStop clears it.
                    DoHideMainGui();
                    DoStop();
                    if (mPointDeviceManager != null) {
                        // The manager is stopped again and then disposed, even though DoStop
                        // already tried to stop it.
                        mPointDeviceManager.Stop();
                        mPointDeviceManager.Dispose();
                    }
                } catch (Exception e) {
                    Trace.WriteLine("An exception occured during shutdown. Exception is ignored. Exception: " + e);
                }

                // Shutdown is requested even when the cleanup above threw, since those exceptions
                // are only traced.
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Creates the main window lazily and shows and activates it; the Closed handler clears
        /// mView, so the next call builds a new window. InvalidOperationException and
        /// ArgumentException from showing are traced, not rethrown.
        /// </summary>
        private void DoShowMainGui() {
            try {
                if (mView == null) {
                    mView = new MainGui();
                    mView.Closed += (object s, EventArgs e) => { mView = null; };
                }
                mView.Show();
                mView.Activate();
            } catch (InvalidOperationException e) {
                Trace.WriteLine("Cannot show main gui: " + e);
            } catch (ArgumentException e) {
                Trace.WriteLine("Cannot show main gui: " + e);
            }
        }

        private bool CanShowMainGui() {
            return IsCalibrating == false;
        }

        /// <summary>
        /// Hiding closes the window rather than collapsing it, so the Closed handler clears mView
        /// and the next show recreates it.
        /// </summary>
        private void DoHideMainGui() {
            // always save settings when main gui is closed
            if (IsRunning) {
                SaveSettings(mSettingsSavePath);
            }

            if (mView != null) {
                mView.Close();
            }
        }

        /// <summary>
        /// Same test as IsMainGuiVisible: the window counts as shown exactly while mView is set.
        /// </summary>
        private bool CanHideMainGui() {
            return (mView != null);
        }

        private bool IsMainGuiVisible() {
            return mView != null;
        }

        /// <summary>
        /// Copies the live property values into mSettings and serializes the whole object as XML,
        /// replacing any existing file at the path.
        /// </summary>
        private void SaveSettings(string path) {
            mSettings.MouseEmulation = IsMouseEnabled;
            mSettings.RightMouseButton = IsRightMouseClickEnabled;
            mSettings.TangibleMenus = IsTangibleMenuEnabled;
            mSettings.CurveDialScrolling = IsCurveDialEnabled;
            mSettings.ThresholdSlider = RightMouseThreshold;
            mSettings.TimeoutSlider = RightMouseTimeout;
            mSettings.UseTUIO = UseTUIO;
            mSettings.UseExtendedPatterns = UseExtendedPatterns;

            mSettings.UseTouchEmulationExperimental = IsUsingTouchEmulation;
            mSettings.AllowMultiDeviceMouseEmulation = AllowMultiDeviceMouseEmulation;

            XmlSerializer serializer = new XmlSerializer(typeof(MouseDriverSettings));
            TextWriter textWriter = new StreamWriter(path);
            serializer.Serialize(textWriter, mSettings);
            textWriter.Close();
        }

        /// <summary>
        /// Try to read settings from path. 
        /// In case that path does not exists or settings file is corrupt, default settings are used
        /// </summary>
        /// <param name="path"></param>
        /// <returns>True, if settings loaded successfull; False otherwise</returns>
        private bool LoadSettings(string path) {
            // Only an existing file that deserializes cleanly returns true. Parse errors
            // (XmlSerializer reports them as InvalidOperationException) and IO errors are logged,
            // and execution falls through to the defaults below, which also replace a partly
            // applied object.
            try {
                if (File.Exists(path)) {
                    /// deserialize settings file
                    XmlSerializer serializer = new XmlSerializer(typeof(MouseDriverSettings));
                    using (System.IO.TextReader textReader = new System.IO.StreamReader(path)) {
                        mSettings = (MouseDriverSettings)serializer.Deserialize(textReader);
                    }

                    /// Properties setter automatically call PropertyChanged
                    /// => All other setting present are active now
                    IsMouseEnabled = mSettings.MouseEmulation;
                    // Each assignment goes through the property setter, so values reach the
                    // manager and raise PropertyChanged exactly as a user change would.
                    IsRightMouseClickEnabled = mSettings.RightMouseButton;
                    IsTangibleMenuEnabled = mSettings.TangibleMenus;
                    IsCurveDialEnabled = mSettings.CurveDialScrolling;
                    // The saved slider values are cast to int, so any fractional part is dropped.
                    RightMouseThreshold = (int)mSettings.ThresholdSlider;
                    RightMouseTimeout = (int)mSettings.TimeoutSlider;
                    UseTUIO = mSettings.UseTUIO;
                    UseExtendedPatterns = mSettings.UseExtendedPatterns;

                    // Must precede AllowMultiDeviceMouseEmulation, whose setter is ignored unless
                    // touch emulation is already on.
                    IsUsingTouchEmulation = mSettings.UseTouchEmulationExperimental;
                    AllowMultiDeviceMouseEmulation = mSettings.AllowMultiDeviceMouseEmulation;
                    return true;
                }
            } catch (InvalidOperationException e) {
                // File is corrupt...
                Trace.TraceError("Failed to parse settings file '" + path + "'. Using default settings. Exception: " + e);
            } catch (IOException e) {
                // File system problem...
                Trace.TraceError("Failed to open settings file '" + path + "'. Using default settings. Exception: " + e);
            }

            // There is no settings file stored at the path => use default settings...
            mSettings = new MouseDriverSettings();
            // A missing file is not an error: defaults are used silently and later saved when the
            // window is hidden.
            return false;
        }

        private void OpenPenPairingWindow() {
            // Opens the pairing window with a null argument; pairing itself is handled by
            // PenPairingWindow.
            PenPairingWindow.ShowPairingWindow(null);
        }

        /// <summary>
        /// Helper method to raise event MaximNumberOfDevicesReached
        /// </summary>
        private void RaiseMaxNumberOfDevicesReached() {
            // Copying the delegate to a local first keeps a handler that unsubscribes between the
            // check and the call from causing a null invocation.
            EventHandler handler = MaxNumberOfDevicesReached;

            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        #region Visual events

        /// <summary>
        /// Updates event rates in PenViewModels which are rendered in the CoreGUI
        /// </summary>
        private void OnUpdateEventRateTimer(object sender, EventArgs e) {
            // Refresh infos.
            foreach (PenViewModel pvm in Pens) {
                // Only connected pens are updated; disconnected entries keep their last displayed
                // rate.
                if (pvm.IsConnected) {
                    double rate;
                    bool ready;
                    // The rate is taken when the statistics report a settled value, or when the
                    // display still shows about zero and a rate above 0.1 is available. For
                    // example, a newly connected pen showing 0 gets 12.5 immediately, while a pen
                    // already showing 40 waits until the estimate is ready.
                    if ((mAnotoProvider.Statistics.TryGetEventsPerSecond(pvm.PenId, out rate, out ready) && ready) || 
                        (Math.Abs(pvm.EventsPerSecond) < 0.1 && rate > 0.1)) {
                        pvm.EventsPerSecond = rate;
                    }
                }
            }
        }

        #endregion Visual events

        #region pm events

        /// <summary>
        /// Anoto pen manager event on pen connect
        /// </summary>
        /// <param name="penAddress"> Unique id of pen, sent by Jalnezo Central</param>
        /// <param name="penSerial"></param>
        /// <param name="PenType"></param>
        /// <param name="time"></param>
        private void OnAnotoPenManager_PenConnect(IAnotoPointDeviceProvider source, long penAddress, string penSerial, string PenType, ulong time, string productName, ushort pid) {

            /// any UI manipulation has to be done in UI thread!
            Dispatcher.Invoke(new Action<long, string>(delegate (long penId, string penSerialNmb) {

                // Runs synchronously on the UI thread, so the provider's connect callback waits
                // until the pen list is updated.
                PenViewModel pvm = null;

                // If pen already exists we are done...
                foreach (PenViewModel current in Pens) {
                    // Reconnect...
                    if (current.PenId == penId) {
                        // A known pen id is reconnected in place: connected again, battery warning
                        // cleared, cursor coordinates reset, and the classic limit checked anew.
                        current.IsConnected = true;
                        current.LowBattery = false;
                        current.CursorPositionX = -1000;
                        current.CursorPositionY = -1000;
                        // The count inside CheckClassicRestriction includes this pen, which is
                        // already marked connected at this point.
                        CheckClassicRestriction(current);
                        SortedPens.Refresh();
                        return;
                    }
                }

                // New... 
                pvm = new PenViewModel();
                // A new entry starts connected but inactive; it becomes active on the first
                // pen-down.
                pvm.PenSerial = penSerialNmb;
                pvm.PenId = penId;
                pvm.IsActive = false;
                pvm.IsConnected = true;

                // Added before the restriction check so the connected count includes the new pen.
                Pens.Add(pvm);
                CheckClassicRestriction(pvm);

                // Refresh re-applies the sort, since changing IsConnected or IsDisabled on an item
                // does not reorder the default view by itself.
                SortedPens.Refresh();
            }), penAddress, penSerial);

        }

        /// <summary>
        /// Enforces the classic-mode limit on connected pens. With the limit of 3, three connected
        /// pens are allowed, and a fourth connecting pen makes the count 4, which exceeds 3, so it
        /// is disabled and MaxNumberOfDevicesReached is raised. In pro mode this does nothing, so
        /// AllowedDevices is left untouched.
        /// </summary>
        private void CheckClassicRestriction(PenViewModel pvm) {
            if (!mLicenseConfiguration.IsPro) {
                // The count covers every connected entry, including the pen being checked.
                pvm.IsDisabled = Pens.Count(model => model.IsConnected == true) > mClassicModeDeviceRestriction;
                if (!pvm.IsDisabled) {
                    /// Allow device and deliver input
                    mPointDeviceManager.AllowedDevices.Add(pvm.PenId);
                } else {
                    this.RaiseMaxNumberOfDevicesReached();
                }

            }
        }

        /// <summary>
        /// Anoto pen manager event on pen disconnect
        /// </summary>
        /// <param name="penAddress"> Unique id of pen, sent by Jalnezo Central</param>
        /// <param name="penSerialNumber"></param>
        /// <param name="PenType"></param>
        /// <param name="time"></param>
        private void OnAnotoPenManager_PenDisconnect(IAnotoPointDeviceProvider source, long penAddress, string penSerialNumber, string PenType, ulong time) {

            // Synchronous like connect. The entry is kept but marked disconnected and inactive,
            // and its id is taken out of AllowedDevices so its events stop being delivered until
            // it reconnects.
            Dispatcher.Invoke(new Action<long>(delegate (long penid) {
                PenViewModel pvm = Pens.Find(penid);
                if (pvm != null) {
                    pvm.IsConnected = false;
                    pvm.IsActive = false;
                    /// Deny device events
                    mPointDeviceManager.AllowedDevices.Remove(pvm.PenId);
                    SortedPens.Refresh();
                }
            }), penAddress);

        }

        private void OnAnotoPenManager_PenDown(IAnotoPointDeviceProvider source, TrackingEventArgs args) {
            // Runs on the provider thread before any dispatching, for every pen-down.
            NativeMethods.ResetDisplayIdleTimer();

            // The position update is queued asynchronously, so the provider thread does not wait
            // for it; the id is passed as a parameter and the closure also reads args.
            Dispatcher.BeginInvoke(new Action<long>(delegate (long penid) {
                PenViewModel pvm = Pens.Find(penid);
                if (pvm != null) {
                    pvm.IsActive = true;
                    if (args.IsInCalibratedArea) {
                        pvm.UpdatePosition(args.CalibratedPoint.Point);
                    }
                }
            }), args.PenId);

            // Tangible handling is invoked synchronously, so the provider thread blocks until
            // HandleTuiEvent returns; it only runs while both tangible flags are true.
            Dispatcher.Invoke(
                new Action(() => {
                    if (IsTangibleMenuEnabled && IsTangibleModuleAvailable) {
                        HandleTuiEvent(args);
                    }
                }));
        }

        private void OnAnotoPenManager_PenUp(IAnotoPointDeviceProvider source, TrackingEventArgs args) {

            Dispatcher.BeginInvoke(new Action(() => {
                // Pen-up clears IsActive asynchronously, then passes the event to the tangible
                // handler synchronously, as pen-down does.
                PenViewModel pvm = Pens.Find(args);
                if (pvm != null) {
                    pvm.IsActive = false;
                }
            }));

            Dispatcher.Invoke(
                new Action(() => {
                    if (IsTangibleMenuEnabled && IsTangibleModuleAvailable) {
                        HandleTuiEvent(args);
                    }
                }));
        }

        /// <summary>
        /// Inject drag event in UI thread using delegate
        /// </summary>
        /// <param name="args"></param>
        private void OnAnotoPenManager_PenDrag(IAnotoPointDeviceProvider source, TrackingEventArgs args) {
            // Drag events are only queued, never waited on, so the provider thread is not blocked
            // by UI work for these events.
            Dispatcher.BeginInvoke(mAnotoPenManagerPenDragAction, args);
        }

        /// <summary>
        /// Anoto pen manager event on drag
        /// This code runs in UI thread!
        /// </summary>
        /// <param name="args"></param>
        private void OnAnotoPenManager_PenDrag_InUIThread(TrackingEventArgs args) {
            // Position updates require both a known pen and a point inside the calibrated area;
            // tangible handling does not depend on either.
            PenViewModel pvm = Pens.Find(args);
            if ((pvm != null) && args.IsInCalibratedArea) {
                pvm.UpdatePosition(args.CalibratedPoint.Point);
            }

            if (IsTangibleMenuEnabled && IsTangibleModuleAvailable) {
                HandleTuiEvent(args);
            }
        }

        /// <summary>
        /// Forwards a pen event to the tangible manager with driver id 0 and the pen id as device
        /// id, together with the raw coordinates, page and force from the event.
        /// </summary>
        private void HandleTuiEvent(TrackingEventArgs args) {
            DeviceUID deviceUID = new DeviceUID() { DeviceDriverID = 0, DeviceID = args.PenId };
            TUIManager.GetInstance().Handle(ConvertToPointEventType(args.Type), args.X, args.Y, args.Page, args.Force, deviceUID);
        }

        /// <summary>
        /// Maps raw pen event types to point event types; Up and Down become the left-button
        /// variants, and any type not listed falls back to Unknown.
        /// </summary>
        private static PointEventType ConvertToPointEventType(global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes type) {
            switch (type) {
                case global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes.Unknown:
                    return PointEventType.Unknown;
                case global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes.Up:
                    return PointEventType.LeftUp;
                case global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes.Down:
                    return PointEventType.LeftDown;
                case global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes.Drag:
                    return PointEventType.Drag;
                case global::mil.PointDeviceServiceLib.Anoto.TrackingEventArgs.EventTypes.Move:
                    return PointEventType.Move;
                default:
                    return PointEventType.Unknown;
            }
        }

        /// <summary>
        /// Sets LowBattery on the matching entry; the flag is cleared only when that pen
        /// reconnects.
        /// </summary>
        private void OnAnotoPenManager_PenBatteryWarning(IAnotoPointDeviceProvider source, long penAddress, string penSerial, string PenType, ulong time, bool critical) {
            Dispatcher.Invoke(new Action(() => {
                PenViewModel pvm = Pens.Find(penAddress);
                if (pvm != null) {
                    pvm.LowBattery = true;
                }

            }));
        }

        /// <summary>
        /// Called by the manager for each processed event. A Down that produced no emulated mouse
        /// and used no registered window while mouse emulation is on flags the pen as unable to
        /// emulate the mouse; any Up clears that flag and the right-button indicator.
        /// </summary>
        private void OnPointDeviceManager_EventProcessed(object sender, ProcessedEventArgs e) {
            // mouse was disabled by pen off mouse event...
            if (!e.HasEmulatedMouse && e.RegisteredWindowUsed == IntPtr.Zero && IsMouseEnabled == true && e.PointEvent.EventType == pm.PointEventType.Down) {
                // Dispatched synchronously, so the manager's callback waits until the pen entry is
                // updated.
                Dispatcher.Invoke(new Action(() => {
                    PenViewModel pvm = Pens.Find(e.PointEvent);
                    if (pvm != null) {
                        pvm.CannotEmulateMouse = true;
                    }
                }));
            }
            // reset debug state
            else if (e.PointEvent.EventType == pm.PointEventType.Up) {
                Dispatcher.Invoke(new Action(() => {
                    PenViewModel pvm = Pens.Find(e.PointEvent);
                    if (pvm != null) {
                        pvm.CannotEmulateMouse = false;
                        pvm.RightMouseIsPressed = false;
                    }
                }));
            }
        }

        /// <summary>
        /// The three right-mouse handlers form a small state sequence per pen: Started sets the
        /// position and WaitForRightMouse, then either Canceled clears it or Emitted clears it and
        /// sets RightMouseIsPressed, which the next Up in OnPointDeviceManager_EventProcessed
        /// resets.
        /// </summary>
        private void OnMouseEmulator_RightMouseEmulationCanceled(object sender, MouseEmulationEventArgs args) {
            Dispatcher.BeginInvoke(new Action<long>((long id) => {
                PenViewModel pvm = Pens.Find(id);
                if (pvm != null) {
                    pvm.WaitForRightMouse = false;
                }
            }), args.DeviceId);
        }

        private void OnMouseEmulator_RightMouseEmulationEmitted(object sender, MouseEmulationEventArgs args) {
            Dispatcher.BeginInvoke(new Action<long>((long id) => {
                PenViewModel pvm = Pens.Find(id);
                if (pvm != null) {
                    pvm.WaitForRightMouse = false;
                    pvm.RightMouseIsPressed = true;
                }
            }), args.DeviceId);
        }

        /// <summary>
        /// The emulator's X and Y are used as the pen position so the overlay shows where the
        /// right-click is pending.
        /// </summary>
        private void OnMouseEmulator_RightMouseEmulationStarted(object sender, MouseEmulationEventArgs args) {
            Dispatcher.BeginInvoke(new Action<long>((long id) => {
                PenViewModel pvm = Pens.Find(id);
                if (pvm != null) {
                    pvm.UpdatePosition(new System.Windows.Point(args.X, args.Y));
                    pvm.WaitForRightMouse = true;
                }
            }), args.DeviceId);
        }

        private void OnMouseEmulator_MouseMove(object sender, MouseEmulationEventArgs e) {
        }

        #endregion pm events

        /// <summary>
        /// Accepts every file unless IsAnotoBoardVersion is true. Otherwise it loads the
        /// calibration's areas and returns false as soon as one page address is missing from the
        /// allowed list, true when all match, including a file without areas.
        /// </summary>
        private bool IsSupportedCalibrationFile(string pathToFile) {
            if (!IsAnotoBoardVersion) {
                return true;
            }

            // UseExtendedPatterns picks the single extended-notation entry; otherwise the
            // six-entry board list is used.
            List<string> segmentList = UseExtendedPatterns ? mAnotoBoardPatternsExtendedNotation : mAnotoBoardPatterns;

            // An empty or null allowed list raises an exception instead of accepting or rejecting
            // the file.
            if (segmentList == null || segmentList.Count == 0) {
                throw new InvalidOperationException("Integrity failed!");
            }

            // LoadConfigFile may throw on a malformed file; in Initialize such an exception is not
            // caught by the COMException handler around this call.
            var elementManager = new ConotoElementManager();
            elementManager.LoadConfigFile(pathToFile);
            foreach (var conotoElement in elementManager.Areas) {
                if (!segmentList.Contains(conotoElement.PageAddress)) {
                    return false;
                }
            }

            return true;
        }
    }
}
