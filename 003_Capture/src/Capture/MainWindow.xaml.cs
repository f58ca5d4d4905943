/*
 * The constructor creates the options view model and the commands before InitializeComponent, so
 * they already hold values when the markup is built, and then hooks the overlay's input-source
 * event. On Loaded the window creates the app menu, brings its input submenu in line with the
 * overlay's current mode and records startup telemetry. LicenseCheckAsync runs consent, licence
 * check, demo notice and online verification in that order, and shuts the application down at the
 * first refusal. Closing records run-time telemetry, and closed disposes the overlay.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Capture.AppMenu;
using Capture.ViewModel;
using Core.GUI;
using InputFramework;
using InputFramework.MultiUserControls;
using InputFramework.MultiUserControls.Controls;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuViewModel;
using InputFramework.MultiUserControls.Resources.i18n;
using InputFramework.MultiUserControls.Utilities;
using Licensing;
using Telemetry;

namespace Capture
{
    /// <summary>
    /// The capture window: shows the inputs, the app menu and the quick-access bar, and checks the licence.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly ILicProtectorLicense _license = new GalroTixLicenseService();

        public MainWindow()
        {
            // IsWallWindow's initializer runs before the constructor body, so the value from
            // LibConfig is already set when it is passed here.
            OptionsViewModel = new OptionsViewModel(IsWallWindow);
            TakeSnapshotCommand = new RelayCommand(p => uxOverlay.CopyFullscreenSnapshot(UserContext.CurrentDeviceUID));
            // CanNavigate can disable Left or Right at the ends of the input list;
            // OnInputSourceChanged makes WPF query it again.
            NavigateCommand = new RelayCommand(Navigate, CanNavigate);
            FullscreenCommand = new RelayCommand(p => ToggleFullscreen());
            ExitCommand = new RelayCommand(p => Close());

            InitializeComponent();

            // Hooked after InitializeComponent, because uxOverlay only exists once the markup is
            // built.
            uxOverlay.InputSourceChanged += OnInputSourceChanged;
            Loaded += (s, a) =>
            {
                AppMenuContentManager.Instance.CreateAppMenu(this);
                // Called once by hand so the menu CreateAppMenu has just made matches the current
                // mode; earlier events return at the null-menu check.
                OnInputSourceChanged(uxOverlay, EventArgs.Empty);
                TelemetryHelper.Instance.TrackStartup(TelemetryHelper.StartupMode.NoArgument);
            };
        }

        /// <summary>
        /// Whether the window is the wall window (chosen in the options) rather than the desktop window.
        /// </summary>
        public bool IsWallWindow { get; } = LibConfig.Instance.UseWallWindow;

        public OptionsViewModel OptionsViewModel { get; }

        public AppMenuViewModel AppMenuContent { get; } = new AppMenuViewModel();

        public QuickAccessBarViewModel QuickAccessBarContent { get; } = new QuickAccessBarViewModel();

        public ICommand TakeSnapshotCommand { get; }

        /// <summary>
        /// Goes to the input on the "Left" or "Right", or to the "Overview" of all inputs.
        /// </summary>
        public ICommand NavigateCommand { get; }

        public ICommand FullscreenCommand { get; }

        public ICommand ExitCommand { get; }

        /// <summary>
        /// Asks for the consent to use personal information, checks the licence, tells a demo licence
        /// and verifies the licence online. Ends the program when any of them is refused.
        /// </summary>
        public async Task LicenseCheckAsync()
        {
            // Consent is only asked when none is stored, and a Yes stores it, so later starts go
            // straight to the licence check.
            if (string.IsNullOrWhiteSpace(_license.PersonalInformationConsentInfo))
            {
                var title = BuildInfo.Product.Name + ": " + CommonTx.LicenseCheck_Title_Personal_info_usage_consent;
                if (MessageBox.Show(CommonTx.LicenseCheck_Content_Personal_Information_Usage_Consent_Text, title,
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    Refuse("Personal information consent has been declined by the user");
                    return;
                }

                _license.SetPersonalInformationConsentInfo();
            }

            // Any result other than OK ends the program, and the result value is written to the
            // trace.
            var result = _license.CheckLicense();
            if (result != CheckLicenseResults.OK)
            {
                Refuse($"License check failed ({result})");
                return;
            }

            Trace.TraceInformation("License check OK");
            if (_license.IsDemo)
            {
                // Awaited, so online verification starts only after the demo notice has completed.
                await this.ShowInformationAsync($"{BuildInfo.Product.Name} runs with a demo license ({_license.MainSerialNumber}).", BuildInfo.Product.Name);
            }

            if (!await _license.VerifyLicenseOnlineAsync())
            {
                Refuse("Online license verification failed");
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            TelemetryHelper.Instance.TrackApplicationRunTime();
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            uxOverlay.Dispose();
            base.OnClosed(e);
        }

        /// <summary>
        /// Shutdown does not stop the calling method, so every caller returns right after this
        /// call. The exit code is -1.
        /// </summary>
        private static void Refuse(string reason)
        {
            Trace.TraceWarning(reason + " - exiting");
            Application.Current.Shutdown(-1);
        }

        private void Navigate(object direction)
        {
            // A null or non-string parameter becomes null and, like any unknown string, does
            // nothing.
            switch (direction as string)
            {
                case "Left":
                    uxOverlay.ShowPrevCaptureScreen();
                    break;
                case "Right":
                    uxOverlay.ShowNextCaptureScreen();
                    break;
                case "Overview":
                    uxOverlay.GotoOverviewMode();
                    break;
            }
        }

        private bool CanNavigate(object direction)
        {
            // Overview and any other value are always allowed.
            switch (direction as string)
            {
                case "Left":
                    return uxOverlay.CanShowPrevCaptureScreen();
                case "Right":
                    return uxOverlay.CanShowNextCaptureScreen();
                default:
                    return true;
            }
        }

        private void ToggleFullscreen()
        {
            // WindowStyle None marks fullscreen: SingleBorderWindow becomes None and Maximized,
            // the next call restores SingleBorderWindow and Normal. Any other starting style
            // counts as windowed.
            var fullscreen = WindowStyle != WindowStyle.None;
            WindowStyle = fullscreen ? WindowStyle.None : WindowStyle.SingleBorderWindow;
            WindowState = fullscreen ? WindowState.Maximized : WindowState.Normal;
        }

        /// <summary>
        /// Shows the input submenu, expanded with the input's name while one input is shown.
        /// </summary>
        private void OnInputSourceChanged(object sender, EventArgs e)
        {
            var appMenu = AppMenuContentManager.Instance.CurrentAppMenu;
            if (appMenu == null)
            {
                return;
            }

            // The submenu is visible in every mode except None. It is expanded only in Capture
            // mode and shrunk otherwise.
            appMenu.InputSubMenuVisisble = uxOverlay.DisplayMode != OverlayRgbScreenCapture.Modes.None;
            if (uxOverlay.DisplayMode == OverlayRgbScreenCapture.Modes.Capture)
            {
                // With no current input, a null name is passed on.
                appMenu.ExpandInputSubMenu(CaptureVM.Instance.CurrentInput?.Name);
            }
            else
            {
                appMenu.ShrinkInputSubMenu();
            }

            // Makes WPF requery CanExecute so the Left and Right commands reflect the new input at
            // once.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
