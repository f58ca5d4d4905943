namespace Capture.Resources.i18n {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Tx {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Tx() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Capture.Resources.i18n.Tx", typeof(Tx).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Menu_Exit {
            get {
                return ResourceManager.GetString("Menu_Exit", resourceCulture);
            }
        }
        
        public static string Menu_Exit_ToolTip_Exit_the_application {
            get {
                return ResourceManager.GetString("Menu_Exit_ToolTip_Exit_the_application", resourceCulture);
            }
        }
        
        public static string Menu_Help {
            get {
                return ResourceManager.GetString("Menu_Help", resourceCulture);
            }
        }
        
        public static string Menu_Help_ToolTip_Open_help_and_about_info {
            get {
                return ResourceManager.GetString("Menu_Help_ToolTip_Open_help_and_about_info", resourceCulture);
            }
        }
        
        public static string Menu_Info {
            get {
                return ResourceManager.GetString("Menu_Info", resourceCulture);
            }
        }
        
        public static string Menu_Info_ToolTip_Get_information_about_capture {
            get {
                return ResourceManager.GetString("Menu_Info_ToolTip_Get_information_about_capture", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_fullscreen {
            get {
                return ResourceManager.GetString("QuickAccessBar_fullscreen", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Fullscreen_ToolTip_Go_to_full_screen_mode__hide_window_border_ {
            get {
                return ResourceManager.GetString("QuickAccessBar_Fullscreen_ToolTip_Go_to_full_screen_mode__hide_window_border_", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_input {
            get {
                return ResourceManager.GetString("QuickAccessBar_input", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Input_Tooltip_Show_Hide_input_submenu {
            get {
                return ResourceManager.GetString("QuickAccessBar_Input_Tooltip_Show_Hide_input_submenu", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Left_Switch_to_previous_input_ {
            get {
                return ResourceManager.GetString("QuickAccessBar_Left_Switch_to_previous_input_", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Overview_ToolTip_Show_hide_overview_for_connected_inputs_ {
            get {
                return ResourceManager.GetString("QuickAccessBar_Overview_ToolTip_Show_hide_overview_for_connected_inputs_", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Right_Switch_to_next_input_ {
            get {
                return ResourceManager.GetString("QuickAccessBar_Right_Switch_to_next_input_", resourceCulture);
            }
        }
        
        public static string QuickAccessBar_Snapshot_Tooltip_Take_Snapshot {
            get {
                return ResourceManager.GetString("QuickAccessBar_Snapshot_Tooltip_Take_Snapshot", resourceCulture);
            }
        }
        
        public static string SplashScreen_Message_Preheating_input_channel___ {
            get {
                return ResourceManager.GetString("SplashScreen_Message_Preheating_input_channel___", resourceCulture);
            }
        }
        
        public static string SplashScreen_Message_Sharpening_snipping_tool___ {
            get {
                return ResourceManager.GetString("SplashScreen_Message_Sharpening_snipping_tool___", resourceCulture);
            }
        }
    }
}
