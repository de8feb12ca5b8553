/*
 * Holds helpers that the app's views call to classify files by extension, pick icons and pages for
 * them, format sizes and timestamps, order recent-change groups and compose a share email. The
 * four extension lists are what every classifier checks, and each classifier uppercases its input
 * before the lookup, so matching ignores case. LastChangeTime produces the localized bucket titles
 * that OrderByList later matches on, so both must use the same resource keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using FenbeTec.Res;
using Microsoft.Phone.Tasks;
using System.Text;

namespace FenbeTec
{    
    public class CommonFactory
    {
        /// <summary>
        /// Entries are stored uppercase and without the dot, because callers compare against
        /// input.ToUpper(); an entry added in lowercase would never match.
        /// </summary>
        private List<string> musictype = new List<string>() { "MP3", "WAV" };
        private List<string> vediotype = new List<string>() { "AVI", "MP4", "MPEG", "MPG", "M4V", "MOV", "MKV", "VOB", "VCD", "SVCD", "RM", "RMVB", "DIVX", "WMV", "3GP", "3GPP", "FLV" };
        private List<string> filetype = new List<string>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        private List<string> imagetype = new List<string>() { "JPG", "PNG", "JPEG" };
        /// <summary>
        /// Binary multiples used by the size formatters: KB is 1024, MB is 1,048,576 and GB is
        /// 1,073,741,824.
        /// </summary>
        private const long KB = 1024;
        private const long MB = KB * 1024;
        private const long GB = MB * 1024;
        private const long TB = GB * 1024;
        private static System.Resources.ResourceManager rm;
        
        /// <summary>
        /// 判斷是否為音樂類型
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsMusicType(string input)
        {
            // The extension is the text after the last dot. With no dot, LastIndexOf gives -1,
            // extStart becomes 0 and the whole string is checked, so a bare "mp3" also counts.
            // Example: "song.Mp3" gives extStart 5, extLength 3 and "Mp3", which uppercases to
            // "MP3" and returns true. A trailing dot, as in "song.", leaves an empty extension and
            // returns false.
            int extStart = input.LastIndexOf( "." ) + 1;
            int extLength = input.Length - extStart;
            if ( extStart > 0 )
            {
                input = input.Substring( extStart, extLength );
            }
            if ( musictype.Contains( input.ToUpper() ) )
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }

        public bool IsLightTheme ()
        {
            // Reads the platform's PhoneLightThemeVisibility resource and unboxes it as a
            // Visibility; Visible means the light theme is active.
            var lightThemeVisibility = ( Visibility )Application.Current.Resources["PhoneLightThemeVisibility"];

            if ( lightThemeVisibility == Visibility.Visible )
                return true;
            else
                return false;
        }

        /// <summary>
        /// 判斷是否為圖片類型
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public bool IsPhoto(string input)
        {
            // Uses the same extension rule as IsMusicType against the image list: "IMG.JPEG" gives
            // "JPEG" and returns true, while "photo.gif" returns false.
            int extStart = input.LastIndexOf( "." ) + 1;
            int extLength = input.Length - extStart;
            if ( extStart > 0 )
            {
                input = input.Substring( extStart, extLength );
            }
            if ( imagetype.Contains( input.ToUpper() ) )
            {
                return true;
            }
            else
            {
                return false;
            }
            
        }
        
        public string Count1970Day(string inputSec)
        {
            //轉換為系統時間
            DateTime convertdate = new DateTime( 1970, 1, 1, 8, 0, 0 ).AddDays( Convert.ToDouble( inputSec ) / 60 / 60 / 24 );
            return convertdate.ToString( "yyyy-MM-dd HH:mm:ss" );
        }

        /// <summary>
        /// Sorts groups into the fixed sequence today, yesterday, week, month, older by comparing
        /// each Title with the localized strings that LastChangeTime returns. Input order is kept
        /// within a bucket. A group whose title matches none of the five is left out, and every
        /// element must be a Group&lt;RecentItem&gt; or the foreach cast throws.
        /// </summary>
        public List<Group<RecentItem>> OrderByList( System.Collections.IEnumerable list )
        {
            List<Group<RecentItem>> today = new List<Group<RecentItem>>();
            List<Group<RecentItem>> yesterday = new List<Group<RecentItem>>();
            List<Group<RecentItem>> lastweek = new List<Group<RecentItem>>();
            List<Group<RecentItem>> lastmonth = new List<Group<RecentItem>>();
            List<Group<RecentItem>> larger = new List<Group<RecentItem>>();
            List<Group<RecentItem>> outcome = new List<Group<RecentItem>>();

            foreach ( Group<RecentItem> test in list )
            {
                if ( test.Title == LocalizedStrings.getString( "home_recent_changes_today" ) )
                {
                    today.Add( test );
                    continue;
                }
                if ( test.Title == LocalizedStrings.getString( "home_recent_changes_yesterday" ) )
                {
                    yesterday.Add( test );
                    continue;
                }
                if ( test.Title == LocalizedStrings.getString( "home_recent_changes_week" ) )
                {
                    lastweek.Add( test );
                    continue;
                }
                if ( test.Title == LocalizedStrings.getString( "home_recent_changes_month" ) )
                {
                    lastmonth.Add( test );
                    continue;
                }
                if ( test.Title == LocalizedStrings.getString( "home_recent_changes_month_ago" ) )
                {
                    larger.Add( test );
                    continue;
                }
            }

            // Concatenating the buckets in this order is what gives the result its newest-first
            // sequence.
            foreach ( Group<RecentItem> test in today )
            {
                outcome.Add( test );
            }
            foreach ( Group<RecentItem> test in yesterday )
            {
                outcome.Add( test );
            }
            foreach ( Group<RecentItem> test in lastweek )
            {
                outcome.Add( test );
            }
            foreach ( Group<RecentItem> test in lastmonth )
            {
                outcome.Add( test );
            }
            foreach ( Group<RecentItem> test in larger )
            {
                outcome.Add( test );
            }
            return outcome;
        }

        /// <summary>
        /// Measures from 23:59:59 today rather than from now, so TimeSpan.Days counts calendar days
        /// back. Example: a change yesterday at 10:00 lies 1 day 13:59:59 before that point, so
        /// Days is 1 and the yesterday title is returned. Anything earlier today, or a future time
        /// with a negative span, returns today. Spans of 2–6 days return the week title, 7–29 days
        /// the month title, and 30 or more the older title.
        /// </summary>
        public string LastChangeTime(DateTime lastTime)
        {
          
            string outcome = "";
            DateTime currentTime = Convert.ToDateTime( System.DateTime.Now.ToString( "yyyy-MM-dd" ) + " 23:59:59");
            TimeSpan retTime = currentTime - lastTime;
            if ( retTime.Days < 1 )
            {
                outcome = LocalizedStrings.getString( "home_recent_changes_today" );
            }
            else if ( retTime.Days >= 1 && retTime.Days < 2 )
            {
                outcome = LocalizedStrings.getString( "home_recent_changes_yesterday" ); 
            }
            else if ( retTime.Days >= 2 && retTime.Days < 7 )
            {
                outcome = LocalizedStrings.getString( "home_recent_changes_week" );
            }
            else if ( retTime.Days >= 7 && retTime.Days < 30 )
            {
                outcome = LocalizedStrings.getString( "home_recent_changes_month" );
            }
            else
            {
                outcome = LocalizedStrings.getString( "home_recent_changes_month_ago" ); 
            }
            return outcome;
        }

        #region 其他功能
        /// <summary>
        /// 分享
        /// </summary>
        public void ShareEmail(string UserId,string shareUrl)
        {
            // Builds an email from localized templates: the subject has the user id formatted in,
            // and the body is appended in order from the intro, the link, the share code, a link
            // label, a fixed web address and a reminder. Show then opens the composer.
            Microsoft.Phone.Tasks.EmailComposeTask emailcomposetask = new Microsoft.Phone.Tasks.EmailComposeTask();

            // The share code is the text after the last slash: ".../s/Ab12" gives "Ab12". With no
            // slash, the whole URL is used.
            int codeStart = shareUrl.LastIndexOf( "/" ) + 1;
            int codeLength = shareUrl.Length - codeStart;
            string sharecode = shareUrl.Substring( codeStart, codeLength );

            string mailbody = LocalizedStrings.getString( "share_mailbody" );
            // Resource strings mark line breaks with "^^"; the intro turns them into "\n", while
            // the later parts use "\r\n".
            mailbody = mailbody.Replace( "^^", "\n" );

            emailcomposetask.Subject = string.Format( LocalizedStrings.getString( "share_send_title" ), UserId );
            emailcomposetask.Body += mailbody;
            emailcomposetask.Body += string.Format( LocalizedStrings.getString( "share_mailbody_link" ), shareUrl ).Replace( "^^", "\r\n" )+"\r\n";
            emailcomposetask.Body +=string.Format( LocalizedStrings.getString( "file_share_seven_eleven_share_code" ),sharecode).Replace( "^^", "\r\n" );
            emailcomposetask.Body +=LocalizedStrings.getString( "file_share_seven_eleven_share_code_ibon_link" )+"\r\n";
            emailcomposetask.Body += "http://www.cloudprint.example/navigate/printer/operate.jsp\r\n";
            emailcomposetask.Body +=LocalizedStrings.getString( "share_seven_eleven_share_code_ibon_reminder" );
            emailcomposetask.Show();

        }

        /// <summary>
        /// Expects a bare extension rather than a file name, because no dot is stripped here. Only
        /// image extensions map to a page, the photo viewer; music, video, document and unknown
        /// extensions all return an empty string.
        /// </summary>
        public string SelecTypeNavigat(string Type)
        {
            if(musictype.Contains(Type.ToUpper())){
                return "";
            }
            else if ( imagetype.Contains( Type.ToUpper() ) )
            {
                return "/Views/FunctionView/PhotoViewer.xaml";//傳到照片預覽頁面
            }
            else if ( vediotype.Contains( Type.ToUpper() ) )
            {
                return "";
            }
            else if ( filetype.Contains( Type.ToUpper() ) )
            {
                return "";
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Divides by 1024 and appends "GB" with no rounding: 2048 gives "2GB" and 1536 gives
        /// "1.5GB".
        /// </summary>
        public string ConvertSpaceSize( decimal insertlong )
        {
            return ( insertlong / ( new decimal(KB)))+"GB";
        }
        
        /// <summary>
        /// Picks the largest unit the value strictly exceeds and prints two decimals. Because the
        /// comparisons are strict, a value exactly on a boundary drops a unit: 1024 gives
        /// "1024.00B" and 1048576 gives "1024.00KB", while 1536 gives "1.50KB". Zero is shown as
        /// "0.00KB", and negative values fall through to the bytes branch.
        /// </summary>
        public string ConvertSize( decimal insertlong )
        {
            if ( insertlong > new decimal( GB ) )
            {
                return ( insertlong / new decimal( GB ) ).ToString( "0.00" ) + "GB";
            }
            else if ( insertlong > new decimal( MB ) )
            {
                return ( insertlong / new decimal( MB ) ).ToString( "0.00" ) + "MB";
            }
            else if ( insertlong > new decimal( KB ) )
            {
                return ( insertlong / new decimal( KB ) ).ToString( "0.00" ) + "KB";
            }
            else if ( insertlong == new decimal( 0 ) )
            {
                return insertlong.ToString( "0.00" ) + "KB";
            }
            else
            {
                return insertlong.ToString( "0.00" ) + "B";
            }
        }

        /// <summary>
        /// 判斷是否為同步檔案
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public List<string> chkSyncType(string str)
        {
            // Returns two elements. Index 0 is the extension as written, keeping its case, or the
            // whole string when there is no dot. Index 1 is the pack URI of an icon. Example:
            // "Report.PDF" gives "PDF" and icon_pdf.png, and "readme" gives "readme" and
            // icon_file.png.
            int extStart = 0;
            int extLength = 0;
            List<string> temp = new List<string>();
            extStart = str.LastIndexOf( "." ) + 1;
            extLength = str.Length - extStart;
            if(extStart>0){
                str = str.Substring( extStart, extLength );
            }
            temp.Add( str );
            if(musictype.Contains(str.ToUpper())){
                temp.Add( "/FenbeTec;component/Images/icon_music.png" );
            }
            else if ( vediotype.Contains( str.ToUpper() ) )
            {
                temp.Add( "/FenbeTec;component/Images/icon_vedio.png" );
            }
            else if( filetype.Contains( str.ToUpper() ) ){
                switch(str.ToUpper())
                {
                    case  "DOC":
                        temp.Add( "/FenbeTec;component/Images/icon_word.png" );
                        break;
                    case  "DOCX":
                        temp.Add("/FenbeTec;component/Images/icon_word.png");
                        break;
                    case  "XLSX":
                        temp.Add("/FenbeTec;component/Images/icon_excel.png");
                        break;
                    case "XLS":
                        temp.Add("/FenbeTec;component/Images/icon_excel.png");
                        break;
                    case "PPT":
                        temp.Add("/FenbeTec;component/Images/icon_ppt.png");
                        break;
                    case "PPTX":
                        temp.Add("/FenbeTec;component/Images/icon_ppt.png");
                        break;
                    case "TXT":
                        temp.Add("/FenbeTec;component/Images/icon_txt.png");
                        break;
                    case "PDF":
                        temp.Add("/FenbeTec;component/Images/icon_pdf.png");
                        break;
                    case "XML":
                        temp.Add("/FenbeTec;component/Images/icon_code.png");
                        break;
                    default:
                        temp.Add("/FenbeTec;component/Images/icon_file.png");
                        break;
                }
            }
            else if( imagetype.Contains( str.ToUpper() ) ){
                temp.Add( "/FenbeTec;component/Images/icon_img.png" );
            }
            else{
                temp.Add( "/FenbeTec;component/Images/icon_file.png" );
            }
            return temp;
        }

        /// <summary>
        /// Joins the values into "pfd=&lt;input&gt;,st=&lt;type&gt;,pv=1", encodes that as UTF-8
        /// and returns it as Base64. Both values are inserted verbatim, with no escaping.
        /// </summary>
        public string webrelayStr( string input,string type)
        {
            byte[] s=UTF8Encoding.UTF8.GetBytes("pfd="+input+",st="+type+",pv=1");
            return Convert.ToBase64String(s);
        }

        /// <summary>
        /// 字串切成檔名+副檔名
        /// </summary>
        /// <param name="input"></param>
        /// <returns>字串陣列，index=0檔名，=1附檔名</returns>
        public string[] SplitReName( string input )
        {
            // Splits at the last dot and keeps the dot in the second part: "report.v2.pdf" gives
            // "report.v2" and ".pdf". With no dot, dotIndex is set to the length, so the result is
            // the whole name and an empty string. ".profile" gives an empty name and ".profile".
            string[] nameParts = new string[2];
            int dotIndex = input.LastIndexOf( "." );
            int length = input.Length;
            if ( dotIndex < 0 ) dotIndex = length;
            nameParts[0] = input.Substring( 0, dotIndex );
            nameParts[1] = input.Substring( dotIndex, length-dotIndex );
            return nameParts;
        }

        #endregion

    }
}
