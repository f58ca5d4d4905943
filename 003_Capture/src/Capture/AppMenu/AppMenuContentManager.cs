/*
 * Builds the app menu and quick access bar for a main window, using a wall or a desktop variant.
 * One lazily created instance holds the current content object. CreateAppMenu picks the variant
 * from window.IsWallWindow, then fills the quick access bar before the app menu. Each content
 * object reads OptionsViewModel from the window in its constructor, and reads AppMenuContent and
 * QuickAccessBarContent from the window when the Initialize methods run. The base class builds a
 * shared input submenu that holds snapshot and left/right navigation items, and each variant
 * decides which items go into the bar's scope options.
 */
using System;
using System.Collections.ObjectModel;
using Capture.Resources.i18n;
using Capture.Utilities;
using InputFramework.MultiUserControls.Controls;
using InputFramework.MultiUserControls.Controls.AppMenu;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuDefaultPages;
using InputFramework.MultiUserControls.Controls.AppMenu.AppMenuViewModel;
using InputFramework.MultiUserControls.Resources.i18n;
using InputFramework.MultiUserControls.Utilities;

namespace Capture.AppMenu
{
    /// <summary>
    /// Centralises app menu content! A lot of responbility is delegated to this instance.
    /// Handles which app menu is active, which content is available, build up routine etc. Entry point for all opration regarding the app menu!
    /// </summary>
    public class AppMenuContentManager
    {
        /// <summary>
        /// Created on the first read of Instance and kept from then on.
        /// </summary>
        private static AppMenuContentManager _instance;

        /// <summary>
        /// Gets current instance or creaates a new one.
        /// </summary>
        public static AppMenuContentManager Instance => _instance ?? (_instance = new AppMenuContentManager());

        /// <summary>
        /// Private contructor do avoid instanciation. Singleton. Use Instance Getter!
        /// </summary>
        private AppMenuContentManager()
        {
        }

        /// <summary>
        /// Gets the active app menu content context.
        /// </summary>
        public AppMenuContentBase CurrentAppMenu { get; set; } = null;

        /// <summary>
        /// Creates a new app menu for the given window.
        /// </summary>
        /// <param name="window"></param>
        public void CreateAppMenu(MainWindow window)
        {
            // A null window fails here with ArgumentException instead of failing later inside the
            // content constructor, which reads window.OptionsViewModel.
            if (window == null) throw new ArgumentException(@"Window cannot be null");

            // Wall windows get overview, input submenu and fullscreen items. Desktop windows get
            // no fullscreen item and start with no app menu page selected.
            if (window.IsWallWindow)
            {
                CurrentAppMenu = new WallAppMenuContent(window);
            }
            else
            {
                CurrentAppMenu = new DesktopAppMenuContent(window);
            }

            // Calling CreateAppMenu again replaces CurrentAppMenu. Both Initialize methods clear
            // their collections first, so items are not added twice.
            CurrentAppMenu.InitializeQuickAccessMenu();
            CurrentAppMenu.InitializeAppMenu();
        }

        /// <summary>
        /// Base Class for an app menu content instance
        /// </summary>
        public abstract class AppMenuContentBase
        {
            /// <summary>
            /// Supplies every command and view model the menus bind to, and is set once in the
            /// constructor.
            /// </summary>
            protected MainWindow MainWindow;
            /// <summary>
            /// One object shared between the bar, where the variants add it to ScopeOptions, and
            /// the Expand, Shrink and visibility members that change it in place.
            /// </summary>
            protected QuickAccessBarMenuItem _inputSubMenu;

            protected AppMenuContentBase(MainWindow window)
            {
                MainWindow = window;
                OptionsViewModel = MainWindow.OptionsViewModel;

                // Left and Right both use NavigateCommand and differ only in their final string
                // argument, "Left" or "Right".
                _inputSubMenu = new QuickAccessBarMenuItem(IconSet.Tv, Tx.QuickAccessBar_input, Tx.QuickAccessBar_Input_Tooltip_Show_Hide_input_submenu)
                    {
                        Name = @"InputSubmenu",
                        Childs = new ObservableCollection<QuickAccessBarMenuItem> 
                        {
                            new QuickAccessBarMenuItem(IconSet.Camera, null, Tx.QuickAccessBar_Snapshot_Tooltip_Take_Snapshot, MainWindow.TakeSnapshotCommand, "Snapshot"),
                            new QuickAccessBarMenuItem(IconSet.Left, null, Tx.QuickAccessBar_Left_Switch_to_previous_input_, MainWindow.NavigateCommand, "Left"),
                            new QuickAccessBarMenuItem(IconSet.Right, null, Tx.QuickAccessBar_Right_Switch_to_next_input_, MainWindow.NavigateCommand, "Right"),
                        }
                    };
            }

            /// <summary>
            /// Both bar and menu view models are read through the window on each access and are not
            /// cached here.
            /// </summary>
            public AppMenuViewModel AppMenuContent => MainWindow.AppMenuContent;
            public QuickAccessBarViewModel QuickAccessBarContent => MainWindow.QuickAccessBarContent;
            /// <summary>
            /// Visibility goes straight to the shared submenu item, so hiding it hides all three of
            /// its child items together.
            /// </summary>
            public bool InputSubMenuVisisble { get => _inputSubMenu.IsVisible; set => _inputSubMenu.IsVisible = value; }
            public OptionsViewModel OptionsViewModel { get; }

            public virtual void InitializeQuickAccessMenu()
            {
                // Clearing first keeps a repeated initialization from stacking items. Both minimum
                // margins are set again each time.
                QuickAccessBarContent.FileOptions.Clear();
                QuickAccessBarContent.ScopeOptions.Clear();
                QuickAccessBarContent.MinMarginLeft = 115;
                QuickAccessBarContent.MinMarginRight = 135;
            }

            public virtual void InitializeAppMenu()
            {
                // Clearing the items and setting a new TitleContent resets the menu. Info is added
                // first and selected. Exit has no content page and runs MainWindow.ExitCommand
                // instead.
                AppMenuContent.MenuItems.Clear();
                AppMenuContent.TitleContent = new TitleContent();

                AppMenuContent.Add(new AppMenuItem(IconSet.Info, Tx.Menu_Info, Tx.Menu_Info_ToolTip_Get_information_about_capture, new InfoContent()))
                    .SetSelected()
                        .Add(new AppMenuItem(IconSet.Help, Tx.Menu_Help, Tx.Menu_Help_ToolTip_Open_help_and_about_info, new HelpAboutContent())) 
                        .Add(new AppMenuItem(IconSet.Settings, CommonTx.Menu_Options, CommonTx.Menu_ToolTip_Open_options, new OptionsContent() {DataContext = OptionsViewModel})) 
                        .Add(new AppMenuItem(IconSet.Cancel, Tx.Menu_Exit, Tx.Menu_Exit_ToolTip_Exit_the_application, null, MainWindow.ExitCommand));
            }

            /// <summary>
            /// A null title keeps the current label. For example, ExpandInputSubMenu("HDMI 1")
            /// relabels and then expands, while ExpandInputSubMenu() only expands.
            /// </summary>
            public void ExpandInputSubMenu(string inputTitle = null)
            {
                if (inputTitle != null)
                {
                    _inputSubMenu.Label = inputTitle;
                }
                _inputSubMenu.IsExpanded = true;
            }

            /// <summary>
            /// Only collapses the submenu, leaving its label and visibility as they are.
            /// </summary>
            public void ShrinkInputSubMenu()
            {
                _inputSubMenu.IsExpanded = false;
            }
        }

        /// <summary>
        /// Concrete app menu content implemntation for wall applictions.
        /// </summary>
        public class WallAppMenuContent : AppMenuContentBase
        {
            public WallAppMenuContent(MainWindow window) : base (window)
            {
                
            }
            
            /// <summary>
            /// Wall bar order after clearing is overview, input submenu, fullscreen.
            /// </summary>
            public override void InitializeQuickAccessMenu()
            {
                base.InitializeQuickAccessMenu();
                QuickAccessBarContent
                    .AddScopeOptions(new QuickAccessBarMenuItem(IconSet.HomeOverview, null, Tx.QuickAccessBar_Overview_ToolTip_Show_hide_overview_for_connected_inputs_, MainWindow.NavigateCommand, "Overview"))
                    .AddScopeOptions(_inputSubMenu)
                    .AddScopeOptions(new QuickAccessBarMenuItem(IconSet.WindowFullscreen, Tx.QuickAccessBar_fullscreen, Tx.QuickAccessBar_Fullscreen_ToolTip_Go_to_full_screen_mode__hide_window_border_, MainWindow.FullscreenCommand, null));
            }
        }

        /// <summary>
        /// Concrete app menu content implemntation for desktop applictions.
        /// </summary>
        public class DesktopAppMenuContent : AppMenuContentBase
        {
            public DesktopAppMenuContent(MainWindow window) : base(window)
            {
            }

            /// <summary>
            /// The base selects the Info item, and this override then clears the selection, so
            /// desktop windows open with no page selected.
            /// </summary>
            public override void InitializeAppMenu()
            {
                base.InitializeAppMenu();
                AppMenuContent.CurrentSelectedItem = null;
            }

            /// <summary>
            /// Same items as the wall variant except for the fullscreen button.
            /// </summary>
            public override void InitializeQuickAccessMenu()
            {
                base.InitializeQuickAccessMenu();
                QuickAccessBarContent
                    .AddScopeOptions(new QuickAccessBarMenuItem(IconSet.HomeOverview, null, Tx.QuickAccessBar_Overview_ToolTip_Show_hide_overview_for_connected_inputs_, MainWindow.NavigateCommand, "Overview"))
                    .AddScopeOptions(_inputSubMenu);
            }
        }
    }
}
