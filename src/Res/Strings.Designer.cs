namespace FenbeTec.Res {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Strings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenbeTec.Res.Strings", typeof(Strings).Assembly);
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
        
        public static string account_info {
            get {
                return ResourceManager.GetString("account_info", resourceCulture);
            }
        }
        
        public static string advanced_settings {
            get {
                return ResourceManager.GetString("advanced_settings", resourceCulture);
            }
        }
        
        public static string app_bar_cancel {
            get {
                return ResourceManager.GetString("app_bar_cancel", resourceCulture);
            }
        }
        
        public static string app_bar_create_new_btn {
            get {
                return ResourceManager.GetString("app_bar_create_new_btn", resourceCulture);
            }
        }
        
        public static string app_bar_hold_btn {
            get {
                return ResourceManager.GetString("app_bar_hold_btn", resourceCulture);
            }
        }
        
        public static string app_bar_menu_save {
            get {
                return ResourceManager.GetString("app_bar_menu_save", resourceCulture);
            }
        }
        
        public static string app_bar_menu_upload_pic_from_phone {
            get {
                return ResourceManager.GetString("app_bar_menu_upload_pic_from_phone", resourceCulture);
            }
        }
        
        public static string app_bar_play {
            get {
                return ResourceManager.GetString("app_bar_play", resourceCulture);
            }
        }
        
        public static string app_bar_refresh_btn {
            get {
                return ResourceManager.GetString("app_bar_refresh_btn", resourceCulture);
            }
        }
        
        public static string app_bar_save {
            get {
                return ResourceManager.GetString("app_bar_save", resourceCulture);
            }
        }
        
        public static string app_bar_search_btn {
            get {
                return ResourceManager.GetString("app_bar_search_btn", resourceCulture);
            }
        }
        
        public static string app_bar_setting_btn {
            get {
                return ResourceManager.GetString("app_bar_setting_btn", resourceCulture);
            }
        }
        
        public static string app_bar_share_btn {
            get {
                return ResourceManager.GetString("app_bar_share_btn", resourceCulture);
            }
        }
        
        public static string app_bar_start_record {
            get {
                return ResourceManager.GetString("app_bar_start_record", resourceCulture);
            }
        }
        
        public static string app_bar_stop {
            get {
                return ResourceManager.GetString("app_bar_stop", resourceCulture);
            }
        }
        
        public static string app_home_title_setting {
            get {
                return ResourceManager.GetString("app_home_title_setting", resourceCulture);
            }
        }
        
        public static string app_name {
            get {
                return ResourceManager.GetString("app_name", resourceCulture);
            }
        }
        
        public static string app_search_navtxt {
            get {
                return ResourceManager.GetString("app_search_navtxt", resourceCulture);
            }
        }
        
        public static string Attr_Music {
            get {
                return ResourceManager.GetString("Attr_Music", resourceCulture);
            }
        }
        
        public static string Attr_Photo {
            get {
                return ResourceManager.GetString("Attr_Photo", resourceCulture);
            }
        }
        
        public static string Attr_recent_changes {
            get {
                return ResourceManager.GetString("Attr_recent_changes", resourceCulture);
            }
        }
        
        public static string aty_search_input_keyword {
            get {
                return ResourceManager.GetString("aty_search_input_keyword", resourceCulture);
            }
        }
        
        public static string box_enter_share_code_intro {
            get {
                return ResourceManager.GetString("box_enter_share_code_intro", resourceCulture);
            }
        }
        
        public static string box_enter_share_code_title {
            get {
                return ResourceManager.GetString("box_enter_share_code_title", resourceCulture);
            }
        }
        
        public static string box_msg_add_success {
            get {
                return ResourceManager.GetString("box_msg_add_success", resourceCulture);
            }
        }

        public static string box_msg_code_err {
            get {
                return ResourceManager.GetString("box_msg_code_err", resourceCulture);
            }
        }
        
        public static string box_msg_error {
            get {
                return ResourceManager.GetString("box_msg_error", resourceCulture);
            }
        }
        
        public static string box_msg_error_dup_name {
            get {
                return ResourceManager.GetString("box_msg_error_dup_name", resourceCulture);
            }
        }

        public static string box_msg_error_file_name_empty {
            get {
                return ResourceManager.GetString("box_msg_error_file_name_empty", resourceCulture);
            }
        }
        
        public static string box_msg_error_over_limited {
            get {
                return ResourceManager.GetString("box_msg_error_over_limited", resourceCulture);
            }
        }
        
        public static string box_msg_invalid_code {
            get {
                return ResourceManager.GetString("box_msg_invalid_code", resourceCulture);
            }
        }
        
        public static string box_msg_OTP_fail {
            get {
                return ResourceManager.GetString("box_msg_OTP_fail", resourceCulture);
            }
        }
        
        public static string box_msg_OTP_fail_retry {
            get {
                return ResourceManager.GetString("box_msg_OTP_fail_retry", resourceCulture);
            }
        }
        
        public static string box_msg_rename {
            get {
                return ResourceManager.GetString("box_msg_rename", resourceCulture);
            }
        }
        
        public static string box_msg_rename_file {
            get {
                return ResourceManager.GetString("box_msg_rename_file", resourceCulture);
            }
        }
        
        public static string box_msg_rename_folder {
            get {
                return ResourceManager.GetString("box_msg_rename_folder", resourceCulture);
            }
        }
        
        public static string box_msg_title_create {
            get {
                return ResourceManager.GetString("box_msg_title_create", resourceCulture);
            }
        }
        
        public static string boxmsg_audio_recorded_save_or_not {
            get {
                return ResourceManager.GetString("boxmsg_audio_recorded_save_or_not", resourceCulture);
            }
        }
        
        public static string boxmsg_dialog_login_fail_authen {
            get {
                return ResourceManager.GetString("boxmsg_dialog_login_fail_authen", resourceCulture);
            }
        }
        
        public static string boxmsg_erroremail_reminder {
            get {
                return ResourceManager.GetString("boxmsg_erroremail_reminder", resourceCulture);
            }
        }
        
        public static string boxmsg_errorpsw_reminder {
            get {
                return ResourceManager.GetString("boxmsg_errorpsw_reminder", resourceCulture);
            }
        }
        
        public static string boxmsg_get_share_code {
            get {
                return ResourceManager.GetString("boxmsg_get_share_code", resourceCulture);
            }
        }
        
        public static string boxmsg_na_enable_wireless {
            get {
                return ResourceManager.GetString("boxmsg_na_enable_wireless", resourceCulture);
            }
        }
        
        public static string boxmsg_na_server {
            get {
                return ResourceManager.GetString("boxmsg_na_server", resourceCulture);
            }
        }

        public static string boxmsg_not_activate_ID {
            get {
                return ResourceManager.GetString("boxmsg_not_activate_ID", resourceCulture);
            }
        }
        
        public static string boxmsg_not_activate_ID_resend_verification_mail {
            get {
                return ResourceManager.GetString("boxmsg_not_activate_ID_resend_verification_mail", resourceCulture);
            }
        }
        
        public static string boxmsg_not_activate_ID_title {
            get {
                return ResourceManager.GetString("boxmsg_not_activate_ID_title", resourceCulture);
            }
        }
        
        public static string boxmsg_unshare_reminder {
            get {
                return ResourceManager.GetString("boxmsg_unshare_reminder", resourceCulture);
            }
        }
        
        public static string btn_cancel {
            get {
                return ResourceManager.GetString("btn_cancel", resourceCulture);
            }
        }
        
        public static string btn_confirm {
            get {
                return ResourceManager.GetString("btn_confirm", resourceCulture);
            }
        }
        
        public static string btn_continue {
            get {
                return ResourceManager.GetString("btn_continue", resourceCulture);
            }
        }
        
        public static string btn_no {
            get {
                return ResourceManager.GetString("btn_no", resourceCulture);
            }
        }
        
        public static string btn_send_verification_mail_again {
            get {
                return ResourceManager.GetString("btn_send_verification_mail_again", resourceCulture);
            }
        }
        
        public static string btn_yes {
            get {
                return ResourceManager.GetString("btn_yes", resourceCulture);
            }
        }
        
        public static string button_back {
            get {
                return ResourceManager.GetString("button_back", resourceCulture);
            }
        }
        
        public static string cancel_share {
            get {
                return ResourceManager.GetString("cancel_share", resourceCulture);
            }
        }
        
        public static string Cate_Attr {
            get {
                return ResourceManager.GetString("Cate_Attr", resourceCulture);
            }
        }
        
        public static string Cate_Search {
            get {
                return ResourceManager.GetString("Cate_Search", resourceCulture);
            }
        }
        
        public static string Cate_Share {
            get {
                return ResourceManager.GetString("Cate_Share", resourceCulture);
            }
        }
        
        public static string Cate_Space {
            get {
                return ResourceManager.GetString("Cate_Space", resourceCulture);
            }
        }
        
        public static string Cate_Tag {
            get {
                return ResourceManager.GetString("Cate_Tag", resourceCulture);
            }
        }
        
        public static string close_btn {
            get {
                return ResourceManager.GetString("close_btn", resourceCulture);
            }
        }
        
        public static string cloud_status_226 {
            get {
                return ResourceManager.GetString("cloud_status_226", resourceCulture);
            }
        }
        
        public static string complete_btn {
            get {
                return ResourceManager.GetString("complete_btn", resourceCulture);
            }
        }
        
        public static string dialog_delete_confirm {
            get {
                return ResourceManager.GetString("dialog_delete_confirm", resourceCulture);
            }
        }
        
        public static string dialog_login_fail_empty_msg {
            get {
                return ResourceManager.GetString("dialog_login_fail_empty_msg", resourceCulture);
            }
        }
        
        public static string dialog_progress_conn_svr {
            get {
                return ResourceManager.GetString("dialog_progress_conn_svr", resourceCulture);
            }
        }
        
        public static string dialog_svr_err {
            get {
                return ResourceManager.GetString("dialog_svr_err", resourceCulture);
            }
        }
        
        public static string err_mag {
            get {
                return ResourceManager.GetString("err_mag", resourceCulture);
            }
        }
        
        public static string file_share_seven_eleven_share_code {
            get {
                return ResourceManager.GetString("file_share_seven_eleven_share_code", resourceCulture);
            }
        }
        
        public static string file_share_seven_eleven_share_code_ibon_link {
            get {
                return ResourceManager.GetString("file_share_seven_eleven_share_code_ibon_link", resourceCulture);
            }
        }
        
        public static string file_share_seven_eleven_share_code_ibon_reminder {
            get {
                return ResourceManager.GetString("file_share_seven_eleven_share_code_ibon_reminder", resourceCulture);
            }
        }
        
        public static string fool_proof_folder_empty {
            get {
                return ResourceManager.GetString("fool_proof_folder_empty", resourceCulture);
            }
        }
        
        public static string fool_proof_recent_changes_empty {
            get {
                return ResourceManager.GetString("fool_proof_recent_changes_empty", resourceCulture);
            }
        }
        
        public static string fool_proof_recent_music_empty {
            get {
                return ResourceManager.GetString("fool_proof_recent_music_empty", resourceCulture);
            }
        }
        
        public static string fool_proof_recent_photos_empty {
            get {
                return ResourceManager.GetString("fool_proof_recent_photos_empty", resourceCulture);
            }
        }
        
        public static string fool_proof_share_empty {
            get {
                return ResourceManager.GetString("fool_proof_share_empty", resourceCulture);
            }
        }
        
        public static string Form_register_already_have_awsID_VibeID {
            get {
                return ResourceManager.GetString("Form_register_already_have_awsID_VibeID", resourceCulture);
            }
        }
        
        public static string general_settings {
            get {
                return ResourceManager.GetString("general_settings", resourceCulture);
            }
        }
        
        public static string get_share_code {
            get {
                return ResourceManager.GetString("get_share_code", resourceCulture);
            }
        }
        
        public static string Home_back_isExit {
            get {
                return ResourceManager.GetString("Home_back_isExit", resourceCulture);
            }
        }
        
        public static string Home_isExit {
            get {
                return ResourceManager.GetString("Home_isExit", resourceCulture);
            }
        }
        
        public static string home_recent_changes_month {
            get {
                return ResourceManager.GetString("home_recent_changes_month", resourceCulture);
            }
        }
        
        public static string home_recent_changes_month_ago {
            get {
                return ResourceManager.GetString("home_recent_changes_month_ago", resourceCulture);
            }
        }
        
        public static string home_recent_changes_today {
            get {
                return ResourceManager.GetString("home_recent_changes_today", resourceCulture);
            }
        }
        
        public static string home_recent_changes_week {
            get {
                return ResourceManager.GetString("home_recent_changes_week", resourceCulture);
            }
        }
        
        public static string home_recent_changes_yesterday {
            get {
                return ResourceManager.GetString("home_recent_changes_yesterday", resourceCulture);
            }
        }
        
        public static string link_present_feedback {
            get {
                return ResourceManager.GetString("link_present_feedback", resourceCulture);
            }
        }
        
        public static string link_present_support {
            get {
                return ResourceManager.GetString("link_present_support", resourceCulture);
            }
        }
        
        public static string link_present_video {
            get {
                return ResourceManager.GetString("link_present_video", resourceCulture);
            }
        }
        
        public static string login_forgot_password {
            get {
                return ResourceManager.GetString("login_forgot_password", resourceCulture);
            }
        }
        
        public static string login_input_usernamehint {
            get {
                return ResourceManager.GetString("login_input_usernamehint", resourceCulture);
            }
        }

        public static string long_click_add_star {
            get {
                return ResourceManager.GetString("long_click_add_star", resourceCulture);
            }
        }
        
        public static string long_click_delete {
            get {
                return ResourceManager.GetString("long_click_delete", resourceCulture);
            }
        }
        
        public static string long_click_download {
            get {
                return ResourceManager.GetString("long_click_download", resourceCulture);
            }
        }
        
        public static string long_click_remove_star {
            get {
                return ResourceManager.GetString("long_click_remove_star", resourceCulture);
            }
        }
        
        public static string menu_create_new_audio_record {
            get {
                return ResourceManager.GetString("menu_create_new_audio_record", resourceCulture);
            }
        }
        
        public static string menu_create_new_folder {
            get {
                return ResourceManager.GetString("menu_create_new_folder", resourceCulture);
            }
        }
        
        public static string menu_create_new_note_taking {
            get {
                return ResourceManager.GetString("menu_create_new_note_taking", resourceCulture);
            }
        }
        
        public static string menu_create_new_snapshot {
            get {
                return ResourceManager.GetString("menu_create_new_snapshot", resourceCulture);
            }
        }
        
        public static string menu_create_new_video_record {
            get {
                return ResourceManager.GetString("menu_create_new_video_record", resourceCulture);
            }
        }
        
        public static string Msg_file_type_not_support {
            get {
                return ResourceManager.GetString("Msg_file_type_not_support", resourceCulture);
            }
        }
        
        public static string Msg_SpaceOver {
            get {
                return ResourceManager.GetString("Msg_SpaceOver", resourceCulture);
            }
        }

        public static string New_GoLogin_btn {
            get {
                return ResourceManager.GetString("New_GoLogin_btn", resourceCulture);
            }
        }
        
        public static string New_GoLoginTitle {
            get {
                return ResourceManager.GetString("New_GoLoginTitle", resourceCulture);
            }
        }
        
        public static string New_GoReg_btn {
            get {
                return ResourceManager.GetString("New_GoReg_btn", resourceCulture);
            }
        }
        
        public static string New_GoRegTitle {
            get {
                return ResourceManager.GetString("New_GoRegTitle", resourceCulture);
            }
        }
        
        public static string new_note_taking_input {
            get {
                return ResourceManager.GetString("new_note_taking_input", resourceCulture);
            }
        }
        
        public static string oobe_phrase1 {
            get {
                return ResourceManager.GetString("oobe_phrase1", resourceCulture);
            }
        }
        
        public static string oobe_phrase2 {
            get {
                return ResourceManager.GetString("oobe_phrase2", resourceCulture);
            }
        }
        
        public static string oobe_title1 {
            get {
                return ResourceManager.GetString("oobe_title1", resourceCulture);
            }
        }
        
        public static string oobe_title2 {
            get {
                return ResourceManager.GetString("oobe_title2", resourceCulture);
            }
        }
        
        public static string OTP_login_enter_code {
            get {
                return ResourceManager.GetString("OTP_login_enter_code", resourceCulture);
            }
        }
        
        public static string OTP_login_intro_phrase {
            get {
                return ResourceManager.GetString("OTP_login_intro_phrase", resourceCulture);
            }
        }

        public static string please_enter_correct_keyword {
            get {
                return ResourceManager.GetString("please_enter_correct_keyword", resourceCulture);
            }
        }

        public static string present_about {
            get {
                return ResourceManager.GetString("present_about", resourceCulture);
            }
        }
        
        public static string present_accinfo {
            get {
                return ResourceManager.GetString("present_accinfo", resourceCulture);
            }
        }
        
        public static string present_accname {
            get {
                return ResourceManager.GetString("present_accname", resourceCulture);
            }
        }
        
        public static string present_cache {
            get {
                return ResourceManager.GetString("present_cache", resourceCulture);
            }
        }
        
        public static string present_capacity_unlimited {
            get {
                return ResourceManager.GetString("present_capacity_unlimited", resourceCulture);
            }
        }
        
        public static string present_clear_cache {
            get {
                return ResourceManager.GetString("present_clear_cache", resourceCulture);
            }
        }
        
        public static string present_logout {
            get {
                return ResourceManager.GetString("present_logout", resourceCulture);
            }
        }
        
        public static string present_sorting_by_name {
            get {
                return ResourceManager.GetString("present_sorting_by_name", resourceCulture);
            }
        }
        
        public static string present_sorting_title {
            get {
                return ResourceManager.GetString("present_sorting_title", resourceCulture);
            }
        }
        
        public static string present_sotring_by_date {
            get {
                return ResourceManager.GetString("present_sotring_by_date", resourceCulture);
            }
        }
        
        public static string present_version {
            get {
                return ResourceManager.GetString("present_version", resourceCulture);
            }
        }
        
        public static string progress_msg_loading {
            get {
                return ResourceManager.GetString("progress_msg_loading", resourceCulture);
            }
        }
        
        public static string progress_msg_uploading {
            get {
                return ResourceManager.GetString("progress_msg_uploading", resourceCulture);
            }
        }
        
        public static string recent_music_now_playing {
            get {
                return ResourceManager.GetString("recent_music_now_playing", resourceCulture);
            }
        }
        
        public static string Reg_AuthUserRepeat {
            get {
                return ResourceManager.GetString("Reg_AuthUserRepeat", resourceCulture);
            }
        }
        
        public static string Reg_Confirm {
            get {
                return ResourceManager.GetString("Reg_Confirm", resourceCulture);
            }
        }
        
        public static string Reg_Confirm_EmailSend {
            get {
                return ResourceManager.GetString("Reg_Confirm_EmailSend", resourceCulture);
            }
        }
        
        public static string Reg_Eula {
            get {
                return ResourceManager.GetString("Reg_Eula", resourceCulture);
            }
        }
        
        public static string register_input_emailhint {
            get {
                return ResourceManager.GetString("register_input_emailhint", resourceCulture);
            }
        }
        
        public static string register_input_pwdhint {
            get {
                return ResourceManager.GetString("register_input_pwdhint", resourceCulture);
            }
        }
        
        public static string register_input_pwdhint_confirm {
            get {
                return ResourceManager.GetString("register_input_pwdhint_confirm", resourceCulture);
            }
        }
        
        public static string register_page_title {
            get {
                return ResourceManager.GetString("register_page_title", resourceCulture);
            }
        }
        
        public static string Search_Doc {
            get {
                return ResourceManager.GetString("Search_Doc", resourceCulture);
            }
        }
        
        public static string Search_FileName {
            get {
                return ResourceManager.GetString("Search_FileName", resourceCulture);
            }
        }
        
        public static string Search_FullText {
            get {
                return ResourceManager.GetString("Search_FullText", resourceCulture);
            }
        }
        
        public static string Search_Music {
            get {
                return ResourceManager.GetString("Search_Music", resourceCulture);
            }
        }
        
        public static string Search_Picture {
            get {
                return ResourceManager.GetString("Search_Picture", resourceCulture);
            }
        }
        
        public static string Search_SavedSearch {
            get {
                return ResourceManager.GetString("Search_SavedSearch", resourceCulture);
            }
        }
        
        public static string Search_Video {
            get {
                return ResourceManager.GetString("Search_Video", resourceCulture);
            }
        }
        
        public static string share_mailbody {
            get {
                return ResourceManager.GetString("share_mailbody", resourceCulture);
            }
        }
        
        public static string share_mailbody_link {
            get {
                return ResourceManager.GetString("share_mailbody_link", resourceCulture);
            }
        }
        
        public static string Share_MyShares {
            get {
                return ResourceManager.GetString("Share_MyShares", resourceCulture);
            }
        }
        
        public static string Share_Savedshares {
            get {
                return ResourceManager.GetString("Share_Savedshares", resourceCulture);
            }
        }
        
        public static string share_send_title {
            get {
                return ResourceManager.GetString("share_send_title", resourceCulture);
            }
        }
        
        public static string Space_MyBackups {
            get {
                return ResourceManager.GetString("Space_MyBackups", resourceCulture);
            }
        }
        
        public static string Space_MyCollection {
            get {
                return ResourceManager.GetString("Space_MyCollection", resourceCulture);
            }
        }
        
        public static string Space_MySyncFolder {
            get {
                return ResourceManager.GetString("Space_MySyncFolder", resourceCulture);
            }
        }
        
        public static string start_now_btn {
            get {
                return ResourceManager.GetString("start_now_btn", resourceCulture);
            }
        }
        
        public static string String {
            get {
                return ResourceManager.GetString("String", resourceCulture);
            }
        }
        
        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }
        
        public static string String2 {
            get {
                return ResourceManager.GetString("String2", resourceCulture);
            }
        }
        
        public static string String3 {
            get {
                return ResourceManager.GetString("String3", resourceCulture);
            }
        }
        
        public static string String4 {
            get {
                return ResourceManager.GetString("String4", resourceCulture);
            }
        }
        
        public static string support_mail_title {
            get {
                return ResourceManager.GetString("support_mail_title", resourceCulture);
            }
        }
        
        public static string Tag_Star {
            get {
                return ResourceManager.GetString("Tag_Star", resourceCulture);
            }
        }
        
        public static string task_guide_text1 {
            get {
                return ResourceManager.GetString("task_guide_text1", resourceCulture);
            }
        }
        
        public static string task_guide_text2 {
            get {
                return ResourceManager.GetString("task_guide_text2", resourceCulture);
            }
        }
        
        public static string task_guide_text3 {
            get {
                return ResourceManager.GetString("task_guide_text3", resourceCulture);
            }
        }
        
        public static string tip_note_taking {
            get {
                return ResourceManager.GetString("tip_note_taking", resourceCulture);
            }
        }
        
        public static string total_space {
            get {
                return ResourceManager.GetString("total_space", resourceCulture);
            }
        }
        
        public static string valid_date {
            get {
                return ResourceManager.GetString("valid_date", resourceCulture);
            }
        }
        
        public static string welcome_welcome_phrase {
            get {
                return ResourceManager.GetString("welcome_welcome_phrase", resourceCulture);
            }
        }
    }
}
