// Working replacement for the input framework's shared strings (English, Resources/i18n/CommonTx.resx),
// in the style of the generated strongly-typed resource classes.
namespace InputFramework.MultiUserControls.Resources.i18n {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class CommonTx {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonTx() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("InputFramework.MultiUserControls.Resources.i18n.CommonTx", typeof(CommonTx).Assembly);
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
        
        public static string LicenseCheck_Content_Personal_Information_Usage_Consent_Text {
            get {
                return ResourceManager.GetString("LicenseCheck_Content_Personal_Information_Usage_Consent_Text", resourceCulture);
            }
        }
        
        public static string LicenseCheck_Title_Personal_info_usage_consent {
            get {
                return ResourceManager.GetString("LicenseCheck_Title_Personal_info_usage_consent", resourceCulture);
            }
        }
        
        public static string Menu_Options {
            get {
                return ResourceManager.GetString("Menu_Options", resourceCulture);
            }
        }
        
        public static string Menu_ToolTip_Open_options {
            get {
                return ResourceManager.GetString("Menu_ToolTip_Open_options", resourceCulture);
            }
        }
        
        public static string OptionsContent_ChangeLanguage_Title_An_application_restart_is_required {
            get {
                return ResourceManager.GetString("OptionsContent_ChangeLanguage_Title_An_application_restart_is_required", resourceCulture);
            }
        }
        
        public static string OptionsContent_ChangeLanguage_Title_Restart_required {
            get {
                return ResourceManager.GetString("OptionsContent_ChangeLanguage_Title_Restart_required", resourceCulture);
            }
        }
        
        public static string ProgressFeedback_UpdateMessage1_Software_update_check_in_progress {
            get {
                return ResourceManager.GetString("ProgressFeedback_UpdateMessage1_Software_update_check_in_progress", resourceCulture);
            }
        }
        
        public static string ProgressFeedback_UpdateMessage2_The_software_update_dialog_has_been_opened {
            get {
                return ResourceManager.GetString("ProgressFeedback_UpdateMessage2_The_software_update_dialog_has_been_opened", resourceCulture);
            }
        }
        
        public static string SplashScreen_Message_Activating___ {
            get {
                return ResourceManager.GetString("SplashScreen_Message_Activating___", resourceCulture);
            }
        }
    }
}
