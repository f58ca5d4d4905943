using InputFramework.MultiUserControls.Controls.Update;
using Common.ErrorFeedback;
using Licensing;
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Telemetry;
using Telemetry.Update;
using InputFramework.MultiUserControls.Utilities;
using System.ComponentModel;
using System.Threading.Tasks;
using InputFramework.MultiUserControls;
using Core.GUI.Properties;
using InputFramework.MultiUserControls.Resources.i18n;
using Forms = System.Windows.Forms;

namespace Core.GUI
{
  /// <summary>
  /// A class defining the application and its entry point.
  /// </summary>
  public partial class App : Application
  {

    #region Members and Properties

    private static readonly Config.Ids AppId = Config.Central;

    /// <summary>
    /// Establishing mutex preventing several app instances running at the same time.
    /// </summary>
    private Mutex _runOnceMutex;

    /// <summary>
    /// Gets a reference to the Application instance.
    /// </summary>
    internal static App Instance => (App)Current;

    /// <summary>
    /// Gets the directory where configuration files are being stored.
    /// </summary>
    internal static string ConfigDirectory
    {
      get
      {
        if (_configDirectory == null)
        {
          // Initialize to default. If there is an error just stay at default:
          _configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "galrotix", "Core");

          // Check configuration location in app settings.
          try
          {
            // Note: You need a reference to "System.Configuration" to use ConfigurationManager.
            var storage = ConfigurationManager.AppSettings["ConfigLocation"];

            switch (storage)
            {
              case "ExecDir":
                // This is set in the configuration file:
                _configDirectory = Forms.Application.StartupPath;
                break;
              case "LocalAppData":
                _configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "galrotix", "Core");
                break;
              case "ProgramData":
                _configDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "galrotix", "Core");
                break;
              default:
                // This must be an absolute path.
                if (Path.IsPathRooted(storage))
                {
                  _configDirectory = storage;
                }
                else
                {
                  // Config value was specified wrong.
                  // Inform the user:
                  MessageBox.Show("The option 'ConfigLocation' in the main configuration file " +
                                  "('" + Forms.Application.StartupPath + "\\Core.exe.config') " +
                                  "must contain an absolute path to a folder or one of the following values: 'ExecDir', 'LocalAppData', 'ProgramData'.",
                                  "Core: Error while loading configuration", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                break;
            }
          }
          catch (ConfigurationErrorsException e)
          {
            MessageBox.Show("The main configuration file " +
                            "('" + Forms.Application.StartupPath + "\\Core.exe.config') " +
                            "is invalid.\n\nDetails:" + e,
                            "Core: Error while loading configuration", MessageBoxButton.OK, MessageBoxImage.Error);
          }
          catch (ArgumentOutOfRangeException e)
          {
            MessageBox.Show("The main configuration file " +
                            "('" + Forms.Application.StartupPath + "\\Core.exe.config') " +
                            "is invalid.\n\nDetails:" + e,
                            "Core: Error while loading configuration", MessageBoxButton.OK, MessageBoxImage.Error);
          }
        }

        return _configDirectory;
      }
    }

    private static readonly string LogDir = InputFramework.MultiUserControls.Utilities.TraceLoggingHelper.GetLogDir("Central");

    private readonly ErrorFeedbackAndRecovery _exceptionReporter = new ErrorFeedbackAndRecovery(LogDir);
    private static string _configDirectory = null;

    #endregion Members and Properties

    #region Constructor

    /// <summary>
    /// Creates a new application.
    /// </summary>
    public App()
    {
      Localization.LocalizationSettings.Initialize();

      if (!Debugger.IsAttached)
      {
        // Attach unhandled exception handler.
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
      }

      TraceLoggingHelper.Instance.WPFTraceLevel = Settings.Default.WPFTraceLoggingLevel;
      TraceLoggingHelper.Instance.DefaultTracingEnabled = Settings.Default.DefaultTraceLoggingEnabled;
      TraceLoggingHelper.Start(LogDir);
      Trace.TraceInformation("Starting up " + BuildInfo.BuildVersion.Build);

      Startup += async (s, a) => { await OnInternalStartUp(s, a); };
    }

    #endregion Constructor

    #region Application State Management

    /// <summary>
    /// This is the WPF Entry point. This method can do some minor checking before moving into the application.
    /// So no license check has been loaded and no config file parsed at this point of execution.
    /// </summary>
    /// <param name="sender">Sender of the event.</param>
    /// <param name="e">Arguments of the event.</param>
    private async Task OnInternalStartUp(object sender, StartupEventArgs e)
    {
      if (string.IsNullOrWhiteSpace(GalroTixLicense.PersonalInformationConsentInfo))
      {
        var message = CommonTx.LicenseCheck_Content_Personal_Information_Usage_Consent_Text;
        var title = "Jalnezo Central" + ": " + CommonTx.LicenseCheck_Title_Personal_info_usage_consent;
        const MessageBoxButton yesNo = MessageBoxButton.YesNo;
        var questionIcon = MessageBoxImage.Question;

        var messageBoxResult = MessageBox.Show(message, title, yesNo, questionIcon);
        const MessageBoxResult yes = MessageBoxResult.Yes;
        var personalInformationUsageAccepted = (messageBoxResult == yes);

        if (personalInformationUsageAccepted)
        {
          GalroTixLicense.SetPersonalInformationConsentInfo();
        }
        else
        {
          Trace.TraceInformation($"{nameof(OnInternalStartUp)}: Personal information consent has been declined by the user. Closing application.");
          Shutdown(-1);
          return;
        }
      }

      var runningAsService = false;

      void execStart()
      {
        var serviceController = new ServiceController("Core.LauncherService");
        // Start user mode specific code here:
        try
        {
          const int userStartCommand = 129;
          serviceController.ExecuteCommand(userStartCommand);
          runningAsService = true;
          Trace.TraceInformation("Service launched");
        }
        catch (Exception)
        {
          // Service has not been installed:
          Trace.TraceWarning("Service was not found or is not accessible");
        }
        finally
        {
          serviceController.Dispose();
        }
      }

      if (Environment.GetCommandLineArgs().Contains("-runAsCurrentUser"))
      {
        Trace.TraceInformation("Running as current user");
      }
      else
      {
        using (var identity = WindowsIdentity.GetCurrent())
        {
          if (!identity.IsSystem)
          {
            execStart();
          }
        }
      }
      if (runningAsService)
      {
        Trace.TraceInformation("Exiting");
        try
        {
          Shutdown(); //gracefull exit (if we can actually do so in this cursed version of Windows)
        }
        catch
        {
          // ignored
        }
        return; // Continue startup in user context:
      }

      // Do all necessary startup:
      if (!InternalStartup(e))
      {
        Trace.TraceWarning("License check failed - exiting");
        try
        {
          Shutdown(-1); //gracefull exit (if we can actually do so in this cursed version of Windows)
        }
        catch
        {
          // ignored
        }
        return;
      }

      // Check whether this app is already running:
      _runOnceMutex = new Mutex(true, "{B9234DFD-6E25-4FF5-86BE-683890457DC9}", out var newMutexCreated);
      if (newMutexCreated)
      {
        // This is the first instance, create mutex.
        await TelemetryHelper.Init(AppId, Core.GUI.Properties.Settings.Default.TelemetryEnabled, LogDir);

        // Open main application window and provide it with application settings from the options class:
        var mainWindow = new MainWindow();

        Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
        Current.MainWindow = mainWindow;

        // Check for updates on startup:
        mainWindow.Loaded += (s, a) =>
        {
          Trace.TraceInformation(nameof(App) + ".Loaded: Checking for updates ...");
          Dispatcher.Invoke(async () => await CheckForUpdatesAsync(true)).Forget();
          Trace.TraceInformation(nameof(App) + ".Loaded: Checked for updates ... Done");
        };

        // Do not show main window at system start.
        mainWindow.Show();
        mainWindow.Hide();
      }
      else
      {
        // Another instance is already running, show the other instance's dialog and return:
        _runOnceMutex = null;

        // Send message to current instance to show UI.
        try
        {
          Trace.TraceInformation("Another app instance is already running - sending message to show window");
          Core.GUI.MainWindow.SendCoreControlMessage(CoreControlMessages.Show);
        }
        catch (Win32Exception ex)
        {
          Trace.WriteLine("Sending message failed: " + ex);
        }

        // Shut down this instance.
        try
        {
          Shutdown(-1); //gracefull exit (if we can actually do so in this cursed version of Windows)
        }
        catch
        {
          // ignored
        }
      }
    }

    /// <summary>
    /// Checks for updates and shows the update dialog if an update is available.
    /// </summary>
    /// <param name="allowPostpone">Whether the user should get a "Later" button to postpone installation of.</param>
    /// <param name="throwOnError"><c>True</c> to throw exception on error, otherwise <c>false</c>.</param>
    /// <returns><c>True</c> if the update dialog has been shown, otherwise <c>false</c>.</returns>
    private async Task<bool> CheckForUpdatesAsync(bool allowPostpone, bool throwOnError = false)
    {
      var updateWindow = new UpdateWindow(new UpdateWindowViewModel());
      if (await TelemetryHelper.Instance.CheckForUpdatesAsync(Dispatcher.CurrentDispatcher, updateWindow.ViewModel, allowPostpone, throwOnError))
      {
        using (FrameworkNotificationsExtensions.ShowProcessingFeedback(MainWindow, CommonTx.ProgressFeedback_UpdateMessage1_Software_update_check_in_progress, CommonTx.ProgressFeedback_UpdateMessage2_The_software_update_dialog_has_been_opened))
        {
          Trace.TraceInformation($"{nameof(UpdateWindow)}::ShowDialog");
          updateWindow.ShowDialog();
        }

        return true;
      }

      return false;
    }

    /// <summary>
    /// Is called when the application is being closed.
    /// </summary>
    protected override void OnExit(ExitEventArgs e)
    {
      Trace.TraceInformation(nameof(OnExit));

      _runOnceMutex?.ReleaseMutex();

      base.OnExit(e);
    }

    /// <summary>
    /// Is called when the application is being started.
    /// Here, the license is checked.
    /// This is done just before the user is able to interact with the visible parts of the app.
    /// </summary>
    /// <returns>True, if the application should be continued with a visible welcome dialog.
    /// False, if the application should be terminated.</returns>
    private bool InternalStartup(StartupEventArgs e)
    {
      // Ensure that application is not closed before task has been executed.
      ShutdownMode = ShutdownMode.OnExplicitShutdown;

      try
      {
        // === Check license. ==================================
        // This decides what parts of this soft- and hardware are usable for this instance of the application.
        // Note: "GalroTixLicense.IsObfuscatedAndLocked" indicates whether this program is a fixed binary
        // or the Visual Studio debug session.
        if ((!GalroTixLicense.IsObfuscatedAndLocked) || GalroTixLicense.CheckLicense(GalroTixApplications.Core, false) == CheckLicenseResults.OK)
        {
          Trace.TraceInformation("License check OK");
          // Everything is fine.
          return true;
        }

        Trace.TraceInformation("License check FAILED");
        return false;
      }
      catch (System.IO.FileNotFoundException ex)
      {
        // There are no Licencing.dll and versions.ini available.
        if (!ex.Message.Contains("License, Version"))
        {
          throw;
        }
      }

      return false;
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      try
      {
        _runOnceMutex?.ReleaseMutex();
        _runOnceMutex = null;
      }
      catch (ApplicationException)
      {
        // Only the UI thread owns the mutex; it is released when that thread ends.
      }

      if (_exceptionReporter.IsExiting)
      {
        return;
      }

      _exceptionReporter.HandleCrash(e);
    }

    #endregion Application State Management

  }
}
