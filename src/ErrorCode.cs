/*
 * Maps status codes, given as strings, to user-facing messages, with one method for each server
 * the app talks to: info relay, web relay, service portal, service gateway and search server. Each
 * method is a switch on the exact code text that looks up a LocalizedStrings key. Any code not
 * listed, null included, falls to the default key "err_mag". Codes 214, 221, 2 and -999 appear in
 * every method, while 218, 224, 226 and 234 appear only in some. Login uses the ServicePortal and
 * ServiceGateway tables to report a non-zero status from each of its two login steps.
 */
using System;
using FenbeTec.Res;


namespace FenbeTec
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of lookups in any order; Login keeps
    /// one per page.
    /// </summary>
    public class ErrorCode
    {
        /// <summary>
        /// This is the only table with code 218 and the only one that rewrites the -999 text. It
        /// has no 226 entry, so 226 here gets the default message.
        /// </summary>
        public string InfoRelayError(string str)
        {
            string result = "";

            // Matching is exact and ordinal, so "0214" or " 214" does not hit case 214 and yields
            // the default message.
            switch (str)
            {
                // Codes 214 and 221 map to the same key in every method, so a caller cannot tell
                // them apart from the returned text.
                case "214":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "221":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "2":
                    result = LocalizedStrings.getString("boxmsg_dialog_login_fail_authen");
                    break;
                case "218":
                    // Returns a fixed English sentence instead of a LocalizedStrings lookup, so
                    // this message reads the same in every language.
                    result = "The Folder does not exist or has been deleted";
                    break;
                case "-999":
                    // The localized text marks line breaks with "^^", and each one is replaced by
                    // a newline, so "A^^B" shows as two lines. The other four methods return the
                    // -999 text with any "^^" left as it is.
                    result = String.Format(LocalizedStrings.getString("boxmsg_na_enable_wireless").Replace("^^","\n"));
                    break;
                default:
                    result = LocalizedStrings.getString("err_mag");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Same as the ServicePortal table except that it adds 224 and has no 234.
        /// </summary>
        public string WebRelayError(string str)
        {
            string result = "";
            switch (str)
            {
                case "214":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "221":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "2":
                    result = LocalizedStrings.getString("boxmsg_dialog_login_fail_authen");
                    break;
                case "226":
                    result = LocalizedStrings.getString("cloud_status_226");
                    break;
                case "224":
                    result = LocalizedStrings.getString("Msg_SpaceOver");
                    break;
                case "-999":
                    result = LocalizedStrings.getString("boxmsg_na_enable_wireless");
                    break;
                default:
                    result = LocalizedStrings.getString("err_mag");
                    break;
            }
            return result;
        }


        /// <summary>
        /// Login calls this when the portal reply's status is not "0". It is the only table with
        /// code 234.
        /// </summary>
        public string ServicePortal(string str)
        {

            string result = "";
            switch (str)
            {
                case "214":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "221":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "234":
                    result = LocalizedStrings.getString("Reg_AuthUserRepeat");
                    break;
                case "2":
                    result = LocalizedStrings.getString("boxmsg_dialog_login_fail_authen");
                    break;
                case "226":
                    result = LocalizedStrings.getString("cloud_status_226");
                    break;
                case "-999":
                    result = LocalizedStrings.getString("boxmsg_na_enable_wireless");
                    break;
                default:
                    result = LocalizedStrings.getString("err_mag");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Login calls this when the gateway's token reply has a non-zero status.
        /// </summary>
        public string ServiceGateway(string str)
        {
            string result = "";
            switch (str)
            {
                case "214":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "221":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "2":
                    result = LocalizedStrings.getString("boxmsg_dialog_login_fail_authen");
                    break;
                case "226":
                    result = LocalizedStrings.getString("cloud_status_226");
                    break;
                case "-999":
                    result = LocalizedStrings.getString("boxmsg_na_enable_wireless");
                    break;
                default:
                    result = LocalizedStrings.getString("err_mag");
                    break;
            }
            return result;
        }

        /// <summary>
        /// Has the same cases and keys as ServiceGateway, but the two are separate switches, so an
        /// edit to one does not carry over to the other.
        /// </summary>
        public string SearchServer(string str)
        {

            string result = "";
            switch (str)
            {
                case "214":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "221":
                    result = LocalizedStrings.getString("box_msg_error_dup_name");
                    break;
                case "2":
                    result = LocalizedStrings.getString("boxmsg_dialog_login_fail_authen");
                    break;
                case "226":
                    result = LocalizedStrings.getString("cloud_status_226");
                    break;
                case "-999":
                    result = LocalizedStrings.getString("boxmsg_na_enable_wireless");
                    break;
                default:
                    result = LocalizedStrings.getString("err_mag");
                    break;
            }
            return result;
        }


    }
}
