using System;
using System.Diagnostics;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using Common.ErrorFeedback;

using InputFramework.MultiUserControls;
using InputFramework.MultiUserControls.Controls.Update;
using InputFramework.MultiUserControls.Dialogs;
using InputFramework.MultiUserControls.Resources.i18n;
using InputFramework.MultiUserControls.Utilities;

using Localization;

using Capture.Resources.i18n;

using Telemetry;
using Telemetry.Update;

namespace Capture
{
  /// <summary>
  /// Interaction logic for App.xaml
  /// </summary>
  public partial class App : Application
  {
    private static readonly Telemetry.Config.Ids AppId = Telemetry.Config.Capture;
    private static readonly string ApplicationUserModelId = "galrotix.capture";

    /// <summary>
    /// The log directory used by Capture.
    /// </summary>
    public static string LogDir = TraceLoggingHelper.GetLogDir( "Capture" );
    private MainWindow _mainWindow;

    private ThreadedWindowHandle<SplashWindow> _splashHandle;

    private string[] SplashScreenMessages => new string[]
    { CommonTx.SplashScreen_Message_Activating___ };

    private string[] SecondStageMessages => new string[]
    { Tx.SplashScreen_Message_Preheating_input_channel___,
      Tx.SplashScreen_Message_Sharpening_snipping_tool___ };

    private static readonly string StarterScreenWaitHandle = "CloseSplashScreenEventStartCapture";

    /// <summary>
    /// This class handles exceptions for Capture.
    /// </summary>
    private readonly ErrorFeedbackAndRecovery _exceptionReporter = new ErrorFeedbackAndRecovery(LogDir);
    
    /// <summary>
    /// This is the manager that handles exceptions.
    /// </summary>
    // ReSharper disable once UnusedMember.Global
    internal ErrorFeedbackAndRecovery ErrorAndRecoveryManager => _exceptionReporter;

    /// <summary>
    /// Identifies this instance of the Capture application.
    /// </summary>
    internal static App Instance => (App)Current;

    /// <summary>
    /// Initializes a new instance of the <see cref="App"/> class.
    /// </summary>
    public App()
    {
      LocalizationSettings.Initialize();

      SetApplicationUserModelId( ApplicationUserModelId );

      if (!Debugger.IsAttached)
      {
        // Register the exception handler if we are NOT being debugged
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
      }

      // Must be the first piece of code that runs in App; otherwise we won't have
      // enough information in the trace log to see what parameters were passed via
      // the command-line arguments.
      TraceLoggingHelper.Instance.WPFTraceLevel = Capture.Properties.Settings.Default.WPFTraceLoggingLevel;
      TraceLoggingHelper.Instance.DefaultTracingEnabled = Capture.Properties.Settings.Default.DefaultTraceLoggingEnabled;
      TraceLoggingHelper.Start( LogDir );

      SettingsHelper.CheckAndUpgrade( Capture.Properties.Settings.Default, "INTERNAL_UpgradeRequired" );

      Startup += async (s, a) => await OnInternalStartUp(s, a);
    }

    /// <inheritdoc />
    protected override void OnExit( ExitEventArgs e )
    {
      base.OnExit( e );
      ClosePreSplashScreen();
      CloseSplashScreen();
    }

    /// <summary>
    /// This function sets a message in the splash screen.
    /// </summary>
    /// <param name="message">Message to be shown.</param>
    public void SetSplashScreenMessage( string message )
    {
      _splashHandle?.ExecuteOnCurrentWindowThread( new Action( () =>
      {
        _splashHandle?.CurrentWindow?.SetLoadingMessage( message );
      } ) );
    }

    public void UpdateSplashScreenRollingMessage( string[] message )
    {
      _splashHandle?.ExecuteOnCurrentWindowThread( new Action( () =>
      {
        _splashHandle?.CurrentWindow?.UpdateRollingMessages( message );
      } ) );
    }

    /// <summary>
    /// This function sets an edition code in the splash screen.
    /// </summary>
    /// <param name="edition">Edition code.</param>
    public void UpdateSplashScreenEdition( string edition )
    {
      _splashHandle?.ExecuteOnCurrentWindowThread( new Action( () =>
      {
        _splashHandle?.CurrentWindow?.UpdateEdition( edition );
      } ) );
    }

    /// <summary>
    /// This function Closes the splash screen window.
    /// </summary>
    public void CloseSplashScreen() => _splashHandle?.Dispose();

    /// <summary>
    /// This function Closes the splash screen window.
    /// </summary>
    /// <param name="miniumDisplayDuration">Minimum amount of time to display the splash screen before attempting dismissal.</param>
    public void CloseSplashScreen( TimeSpan miniumDisplayDuration )
    {
      if ( miniumDisplayDuration.TotalMilliseconds > 0 )
      {
        _splashHandle?.ExecuteOnCurrentWindowThread( new Action( () =>
        {
          _splashHandle.CurrentWindow.Close( miniumDisplayDuration );
        } ) );
      }
      else
      {
        CloseSplashScreen();
      }

      // Request this window to be activated so that it takes focus; otherwise the
      // "splashRunning" SWP_TOPMOST activation will prevent focus and the previous window
      // (which called this function) remains foreground, which is not what we want.
      Dispatcher.BeginInvoke(
        DispatcherPriority.ApplicationIdle,
        new Action(() =>
          {
            _mainWindow?.Activate();
            _splashHandle?.Activate();
          }));
    }
    
    private async Task OnInternalStartUp( object sender, StartupEventArgs e )
    {
      Application.Current.MainWindow = null;
      await TelemetryHelper.Init(AppId, Capture.Properties.Settings.Default.TelemetryEnabled, LogDir);

      await Dispatcher.InvokeAsync(() =>
      {
        _splashHandle = new ThreadedWindowHandle<SplashWindow>();
        _splashHandle.Create(CreateSplashScreenWindow, true);

        LaunchMainWindow();
      });
    }

    private SplashWindow CreateSplashScreenWindow()
    {
      // ReSharper disable once MagicNumber
      var splashWnd = new SplashWindow(new SplashScreenContent(), SplashScreenMessages, new Thickness(298.0,165,0,0),  TextAlignment.Center);
      splashWnd.Loaded += (_, __) => ClosePreSplashScreen();
      return splashWnd;
    }

    private void ClosePreSplashScreen()
    {
      using (var closeStartupSplashEvent = new EventWaitHandle(false, EventResetMode.ManualReset, StarterScreenWaitHandle))
      {
        closeStartupSplashEvent.Set();
      }
    }

    public static void SetApplicationUserModelId( string appId )
    {
      var ver = Environment.OSVersion.Version;
      if (ver.Major > 6 || (ver.Major == 6 && ver.Minor >= 1))
      {
        SafeNativeMethods.SetCurrentProcessExplicitAppUserModelID(appId);
      }
    }

    [SuppressUnmanagedCodeSecurity]
    internal static class SafeNativeMethods
    {
      [System.Runtime.InteropServices.DllImport("shell32.dll")]
      public static extern void SetCurrentProcessExplicitAppUserModelID(
          [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string AppID);
    }

    private void LaunchMainWindow()
    {
      if (Licensing.GalroTixLicense.Config.IsDisplayModeEnabled)
      {
        InputFramework.MultiUserControls.Controls.AppMenu.AppMenuPropertyDefaults.IsSwitchingMenuAlignmentAllowed =
          Licensing.GalroTixLicense.Config.IsDisplayModeEnabled;
        InputFramework.MultiUserControls.Controls.AppMenu.AppMenuPropertyDefaults.DefaultMenuItemsVerticalAlignment =
          VerticalAlignment.Center;
      }

      UpdateSplashScreenEdition(Licensing.GalroTixLicense.Config.Edition.ToString());
      UpdateSplashScreenRollingMessage(SecondStageMessages);

      _mainWindow = new MainWindow();
      Application.Current.ShutdownMode = ShutdownMode.OnMainWindowClose;
      Application.Current.MainWindow = _mainWindow;
      _mainWindow.Loaded += async (s, a) =>
      {
        Trace.TraceInformation("App.Loaded.Begin");
        // Don't wait for splash to close, continue licensing in background.
        CloseSplashScreen(TimeSpan.FromSeconds(3d));
        
        // limit licensing to the dispatcher frame context 
        // to ensure that UI updates to the license notification are in a working UI context
        await Dispatcher.Invoke(async () => await this._mainWindow.LicenseCheckAsync());
        Trace.TraceInformation("App.Loaded.End");
        Trace.TraceInformation("App.Loaded: Checking for updates ...");
        Dispatcher.Invoke(async () => await CheckForUpdatesAsync(true, false)).Forget();
        Trace.TraceInformation("App.Loaded: Checked for updates ... Done");
      };

      _mainWindow.Show();
    }

    /// <summary> Uses async to check for updates. </summary>
    /// <param name="allowPostpone">Allow user to postpone the update check.</param>
    /// <param name="throwOnError">Determines if the function will throw exceptions to the caller.</param>
    public async Task<bool> CheckForUpdatesAsync( bool allowPostpone, bool throwOnError = false )
    {
      var updateWindow = new UpdateWindow(new UpdateWindowViewModel()) {Owner = MainWindow};
      if (await TelemetryHelper.Instance
        .CheckForUpdatesAsync(Dispatcher.CurrentDispatcher, updateWindow.ViewModel, allowPostpone, throwOnError))
      {
        using (MainWindow.ShowProcessingFeedback(new[] { CommonTx.ProgressFeedback_UpdateMessage1_Software_update_check_in_progress,
          CommonTx.ProgressFeedback_UpdateMessage2_The_software_update_dialog_has_been_opened }))
        {
          Trace.TraceInformation("UpdateWindow::ShowDialog");
          updateWindow.ShowDialog();
        }

        return true;
      }
      return false;
    }

    private void OnUnhandledException( object sender, UnhandledExceptionEventArgs e )
    {
      if (_exceptionReporter.IsExiting)
      {
        return;
      }

      // Close any pre-splash screen - we want to get to the error reporter.
      try { ClosePreSplashScreen(); }
      catch { }

      _exceptionReporter.HandleCrash(e);
    }
  }
}
