using PointDeviceService;
using InputFramework.MultiUserControls.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using Telemetry;

namespace Core.GUI
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml.
  /// </summary>
  public partial class MainWindow : Window
  {
    private CoreGuiViewModel mViewModel;

    private int mInitialSessionId;

    #region Constructor & Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="MainWindow"/> class.
    /// </summary>
    public MainWindow()
    {
      // Create visual part of main window by parsing the XAML file.
      InitializeComponent();

      // Assign the gui-model to the window;
      // the taskbar icon gets its model through the window's data context:
      mViewModel = new CoreGuiViewModel();
      DataContext = mViewModel;

      Loaded += (sender, args) =>
      {
        TelemetryHelper.Instance.TrackStartup(TelemetryHelper.StartupMode.NoArgument);
      };

      // Do not show main window at system start.
      Hide();

      // When the user clicks the taskbar balloon,
      // the Click event is passed to the GUI model, to finally show the options window.
      if (!mViewModel.NoCalibrationFile)
      {
        taskbaricon.TrayBalloonTipClicked += (s, a) =>
        {
          if (mViewModel.ShowMainGui.CanExecute(null))
          {
            mViewModel.ShowMainGui.Execute(null);
          }
        };
        taskbaricon.ShowBalloonTip($"Jalnezo Central {mViewModel.VersionString}", "The Jalnezo Central has been started!\nTo open the options dialog double-click the icon in the system tray.", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
      }

      mViewModel.MaxNumberOfDevicesReached += (s, a) =>
      {
        taskbaricon.ShowBalloonTip(
          $"Upgrade to Jalnezo Central Pro!",
          "With the Jalnezo Central Classic Edition you may only use up to " + CoreGuiViewModel.mClassicModeDeviceRestriction +
          " pens at the same time. Upgrade to the galrotix pro to use more pens and get even more features", Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info);
      };
    }

    /// <summary>
    /// Provides static access to send control messages to a core instance.
    /// Only one core instance will take this message at any time, on exit or if not, after a timeout.
    /// </summary>
    /// <param name="message">Control command.</param>
    public static void SendCoreControlMessage(CoreControlMessages message)
    {
      NativeMethods.BroadcastNotifyMessage(NativeMethods.WM_CORE_CONTROL, (IntPtr)(int)message, (IntPtr)0);
    }

    #endregion Constructor & Methods

    #region Window Message Handling

    /// <summary>
    /// Initializes the window session.
    /// </summary>
    private void InitWindowSession()
    {
      // Register for session notifications.
      _ = NativeMethods.WTSRegisterSessionNotification(new WindowInteropHelper(this).Handle, 0);

      // get the current process Session ID
      mInitialSessionId = System.Diagnostics.Process.GetCurrentProcess().SessionId;
    }

    /// <summary>
    /// Called when the source is initialized.
    /// </summary>
    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      InitWindowSession();
      HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
    }

    protected override void OnClosing(CancelEventArgs e)
    {
      TelemetryHelper.Instance.TrackApplicationRunTime();

      base.OnClosing(e);

      NativeMethods.WTSUnRegisterSessionNotification(new WindowInteropHelper(this).Handle);
      HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).RemoveHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      try
      {
        // If this message is a Session Changed Message -> Stop reading Markers!
        if (msg == NativeMethods.WM_WTSSESSION_CHANGE)
        {
          var activeSessionId = NativeMethods.WTSGetActiveConsoleSessionId();
          var sessionEvent = (NativeMethods.WTSMessage)wParam.ToInt32();
          HandleWindowsSessionEvent(sessionEvent, activeSessionId);
          handled = true; // handled = do not send this message anywhere else
        }
        else if (msg == NativeMethods.WM_CORE_CONTROL)
        {
          if (Enum.IsDefined(typeof(CoreControlMessages), wParam.ToInt32()))
          {
            var message = (CoreControlMessages)wParam.ToInt32();
            HandleCoreControlMessage(message);
          }
          handled = true; // handled = do not send this message anywhere else
        }
      }
      catch (Exception e)
      {
        System.Diagnostics.Trace.WriteLine(e);
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// Handles the windows session event.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="activeSessionId">The active session identifier.</param>
    private void HandleWindowsSessionEvent(NativeMethods.WTSMessage message, int activeSessionId)
    {
      System.Diagnostics.Trace.WriteLine("Session Changed: original ID: " + mInitialSessionId + " current ID: " + activeSessionId + " parameter: " + message);

      // Session got disconnected from Local - so that somebody can lock the PC from outside and still don't miss any devices
      if (message == NativeMethods.WTSMessage.WTS_CONSOLE_DISCONNECT)
      {
        mViewModel.Stop();
      }
      else if (message == NativeMethods.WTSMessage.WTS_CONSOLE_CONNECT && activeSessionId == mInitialSessionId)
      {
        mViewModel.Start();
      }
    }

    /// <summary>
    /// Handles the CoreControl messages (e.g. Show window etc.)
    /// </summary>
    /// <param name="message">The message.</param>
    private void HandleCoreControlMessage(CoreControlMessages message)
    {
      switch (message)
      {
        case CoreControlMessages.Show:
          if (mViewModel != null && mViewModel.ShowMainGui.CanExecute(null))
          {
            mViewModel.ShowMainGui.Execute(null);
          }
          break;

        case CoreControlMessages.Calibrate:
          if (mViewModel != null && mViewModel.Calibrate.CanExecute(null))
          {
            mViewModel.Calibrate.Execute(null);
          }
          break;

        case CoreControlMessages.Terminate:
          if (mViewModel != null && mViewModel.Terminate.CanExecute(null))
          {
            mViewModel.Terminate.Execute(null);
          }
          break;
      }
    }

    #endregion Window Message Handling
  }
}
