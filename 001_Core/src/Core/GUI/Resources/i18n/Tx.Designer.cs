namespace Core.GUI.Resources.i18n {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Core.GUI.Resources.i18n.Tx", typeof(Tx).Assembly);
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
        
        public static string About {
            get {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string DebugWindow_Content_Close {
            get {
                return ResourceManager.GetString("DebugWindow_Content_Close", resourceCulture);
            }
        }
        
        public static string DebugWindow_Content_Number_of_collected_events_ {
            get {
                return ResourceManager.GetString("DebugWindow_Content_Number_of_collected_events_", resourceCulture);
            }
        }
        
        public static string DebugWindow_Content_Raw_data_from_Digital_pens_ {
            get {
                return ResourceManager.GetString("DebugWindow_Content_Raw_data_from_Digital_pens_", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Additional_Information {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Additional_Information", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Event_Type {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Event_Type", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Intensity {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Intensity", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Page_Address {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Page_Address", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Pen_ID {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Pen_ID", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Provider {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Provider", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Raw_X {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Raw_X", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Raw_Y {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Raw_Y", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_TimeStamp {
            get {
                return ResourceManager.GetString("DebugWindow_Header_TimeStamp", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_X {
            get {
                return ResourceManager.GetString("DebugWindow_Header_X", resourceCulture);
            }
        }
        
        public static string DebugWindow_Header_Y {
            get {
                return ResourceManager.GetString("DebugWindow_Header_Y", resourceCulture);
            }
        }
        
        public static string DebugWindow_Title_Digital_Pen_Debug_Info {
            get {
                return ResourceManager.GetString("DebugWindow_Title_Digital_Pen_Debug_Info", resourceCulture);
            }
        }
        
        public static string DiagnosticsOutputView_Content_Debug_Output_ {
            get {
                return ResourceManager.GetString("DiagnosticsOutputView_Content_Debug_Output_", resourceCulture);
            }
        }
        
        public static string DiagnosticsWindow_Title_Jalnezo_Central_Diagnostics {
            get {
                return ResourceManager.GetString("DiagnosticsWindow_Title_Jalnezo_Central_Diagnostics", resourceCulture);
            }
        }
        
        public static string EventRecorder_Content_Clear {
            get {
                return ResourceManager.GetString("EventRecorder_Content_Clear", resourceCulture);
            }
        }
        
        public static string EventRecorder_Content_Play {
            get {
                return ResourceManager.GetString("EventRecorder_Content_Play", resourceCulture);
            }
        }
        
        public static string EventRecorder_Content_Rec {
            get {
                return ResourceManager.GetString("EventRecorder_Content_Rec", resourceCulture);
            }
        }
        
        public static string EventRecorder_Content_Stop {
            get {
                return ResourceManager.GetString("EventRecorder_Content_Stop", resourceCulture);
            }
        }
        
        public static string EventRecorder_Text_Recording {
            get {
                return ResourceManager.GetString("EventRecorder_Text_Recording", resourceCulture);
            }
        }
        
        public static string Export {
            get {
                return ResourceManager.GetString("Export", resourceCulture);
            }
        }
        
        public static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Add_pens {
            get {
                return ResourceManager.GetString("MainGui_Content_Add_pens", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Calibrate {
            get {
                return ResourceManager.GetString("MainGui_Content_Calibrate", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Debug {
            get {
                return ResourceManager.GetString("MainGui_Content_Debug", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Event_Recorder {
            get {
                return ResourceManager.GetString("MainGui_Content_Event_Recorder", resourceCulture);
            }
        }
        
        public static string MainGui_Content_generate_touch_events {
            get {
                return ResourceManager.GetString("MainGui_Content_generate_touch_events", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Help {
            get {
                return ResourceManager.GetString("MainGui_Content_Help", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Hide {
            get {
                return ResourceManager.GetString("MainGui_Content_Hide", resourceCulture);
            }
        }
        
        public static string MainGui_Content_multi_touch_emulation {
            get {
                return ResourceManager.GetString("MainGui_Content_multi_touch_emulation", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Options {
            get {
                return ResourceManager.GetString("MainGui_Content_Options", resourceCulture);
            }
        }
        
        public static string MainGui_Content_right_mouse_button {
            get {
                return ResourceManager.GetString("MainGui_Content_right_mouse_button", resourceCulture);
            }
        }
        
        public static string MainGui_Content_Terminate {
            get {
                return ResourceManager.GetString("MainGui_Content_Terminate", resourceCulture);
            }
        }
        
        public static string MainGui_Content_threshold_px_ {
            get {
                return ResourceManager.GetString("MainGui_Content_threshold_px_", resourceCulture);
            }
        }
        
        public static string MainGui_Content_timeout_ms_ {
            get {
                return ResourceManager.GetString("MainGui_Content_timeout_ms_", resourceCulture);
            }
        }
        
        public static string MainGui_Content_windows_integration {
            get {
                return ResourceManager.GetString("MainGui_Content_windows_integration", resourceCulture);
            }
        }
        
        public static string MainGui_Text__c_Jalnezo_GmbH {
            get {
                return ResourceManager.GetString("MainGui_Text__c_Jalnezo_GmbH", resourceCulture);
            }
        }
        
        public static string MainGui_Text__rd_party_statements_ {
            get {
                return ResourceManager.GetString("MainGui_Text__rd_party_statements_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Anoto_the_Anoto_logogype_Anoto_Live_Live_PDF_Live_P {
            get {
                return ResourceManager.GetString("MainGui_Text_Anoto_the_Anoto_logogype_Anoto_Live_Live_PDF_Live_P", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Get_multi_user_version_for_more_options_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Get_multi_user_version_for_more_options_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Mouse_emulation_off_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Mouse_emulation_off_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Note_Click_with_your_mouse_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Note_Click_with_your_mouse_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Screen_not_calibrated_yet_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Screen_not_calibrated_yet_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Single_User {
            get {
                return ResourceManager.GetString("MainGui_Text_Single_User", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Start_calibration_to_continue_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Start_calibration_to_continue_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_This_product_is_based_on_Anoto_Digital_Pen_And_Pape {
            get {
                return ResourceManager.GetString("MainGui_Text_This_product_is_based_on_Anoto_Digital_Pen_And_Pape", resourceCulture);
            }
        }
        
        public static string MainGui_Text_Turn_on_or_pair_a_pen_to_get_started_ {
            get {
                return ResourceManager.GetString("MainGui_Text_Turn_on_or_pair_a_pen_to_get_started_", resourceCulture);
            }
        }
        
        public static string MainGui_Text_UAC_Elevated {
            get {
                return ResourceManager.GetString("MainGui_Text_UAC_Elevated", resourceCulture);
            }
        }
        
        public static string MainGui_Text_UAC_Non_Elevated {
            get {
                return ResourceManager.GetString("MainGui_Text_UAC_Non_Elevated", resourceCulture);
            }
        }
        
        public static string MainGui_Title_Jalnezo_Central_Options {
            get {
                return ResourceManager.GetString("MainGui_Title_Jalnezo_Central_Options", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Calibrate_your_screen {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Calibrate_your_screen", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Click_to_open_License_Viewer {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Click_to_open_License_Viewer", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Close_mouse_emulation {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Close_mouse_emulation", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Display_help {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Display_help", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Do_not_emulate_the_mouse_but_touch_input_Note_This_ {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Do_not_emulate_the_mouse_but_touch_input_Note_This_", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Emulate_the_right_mouse_click_with_a_tap_and_hold_g {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Emulate_the_right_mouse_click_with_a_tap_and_hold_g", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Enables_you_to_interact_with_every_windows_applicat {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Enables_you_to_interact_with_every_windows_applicat", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Go_to_our_website {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Go_to_our_website", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_If_enabled_multiple_pens_can_be_used_at_the_same_ti {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_If_enabled_multiple_pens_can_be_used_at_the_same_ti", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Maximum_movement_threshold_that_is_allowed_while_de {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Maximum_movement_threshold_that_is_allowed_while_de", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Minimize_to_taskbar_icon {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Minimize_to_taskbar_icon", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Open_Options_Dialog {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Open_Options_Dialog", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Record_and_replay_pen_movements_Usage_on_your_own_r {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Record_and_replay_pen_movements_Usage_on_your_own_r", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Show_about_dialog {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Show_about_dialog", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Show_debug_information_to_see_if_the_pens_work_corr {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Show_debug_information_to_see_if_the_pens_work_corr", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Show_options {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Show_options", resourceCulture);
            }
        }
        
        public static string MainGui_ToolTip_Time_in_milliseconds_to_wait_for_tap_and_hold_gestu {
            get {
                return ResourceManager.GetString("MainGui_ToolTip_Time_in_milliseconds_to_wait_for_tap_and_hold_gestu", resourceCulture);
            }
        }
        
        public static string MainWindow_Header_Calibrate_the_wall {
            get {
                return ResourceManager.GetString("MainWindow_Header_Calibrate_the_wall", resourceCulture);
            }
        }
        
        public static string MainWindow_Header_Open_option_window {
            get {
                return ResourceManager.GetString("MainWindow_Header_Open_option_window", resourceCulture);
            }
        }
        
        public static string MainWindow_Header_Terminate {
            get {
                return ResourceManager.GetString("MainWindow_Header_Terminate", resourceCulture);
            }
        }
        
        public static string NotificationWindow_Title_NotificationWindow {
            get {
                return ResourceManager.GetString("NotificationWindow_Title_NotificationWindow", resourceCulture);
            }
        }
        
        public static string RecorderWindow_Title_Event_Recorder {
            get {
                return ResourceManager.GetString("RecorderWindow_Title_Event_Recorder", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SimpleFileLoadDialog_Load {
            get {
                return ResourceManager.GetString("SimpleFileLoadDialog_Load", resourceCulture);
            }
        }
        
        public static string SimpleFileLoadDialog_Text_Paste_a_path_to_the_file_to_load_in_the_textbox_bel {
            get {
                return ResourceManager.GetString("SimpleFileLoadDialog_Text_Paste_a_path_to_the_file_to_load_in_the_textbox_bel", resourceCulture);
            }
        }
        
        public static string SimpleFileLoadDialog_Title_Open_a_file {
            get {
                return ResourceManager.GetString("SimpleFileLoadDialog_Title_Open_a_file", resourceCulture);
            }
        }
        
        public static string Templates_Text_get_pro_edition {
            get {
                return ResourceManager.GetString("Templates_Text_get_pro_edition", resourceCulture);
            }
        }
    }
}
