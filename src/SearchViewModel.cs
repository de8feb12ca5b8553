/*
 * Turns server XML elements into SpaceListItem rows in one observable Items collection, and starts
 * a search by navigating to the results page. Each Load method clears Items, maps every element,
 * sets IsDataLoaded and returns the same collection. The methods differ in what they read.
 * SearchSavedLoadData and LoadFolderBrowse decode base64 "display" names. LoadDataFile and
 * LoadDataFolder read the plain "rawentryname" and a compact "time" value. SearchNavigate builds
 * an extension list from a flag string and stores it, the keyword and the kind in static
 * properties that outlive this instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.ComponentModel;
using System.Xml.Linq;
using System.Collections;
using Com.Webstorage.Api.Helper.Entity;
using System.Windows;
using Microsoft.Phone.Controls;
using FenbeTec.Model;
using FenbeTec.Res;

namespace FenbeTec
{
    /// <summary>
    /// 提供搜尋結果的資料類別
    /// </summary>
    public class SearchViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set to true by every Load method and never set back to false in this class.
        /// </summary>
        public bool IsDataLoaded
        {
            get;
            private set;
        }
        private Com.Webstorage.Api.SearchServer _searchserver;
        public FenbeTec.Model.Token _Token { get; set; }
        SpaceListItem _spacelistitem;
        const string TP_DOCS = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        const string TP_IMAGE = " jpg gif png jpeg bmp";
        const string TP_VIDEO =" avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";
        const string TP_MUSIC = "mp3 aac";
        private string _NowFolderRoot = "";
        private string _ParentFolder = "";
        private CommonFactory _comm = new CommonFactory();
        /// <summary>
        /// Kind 下拉式搜尋類別 IsDoc
        /// </summary>
        public static string KeyWord { get; set; }
        /// <summary>
        /// Static, so all instances share these values and the latest SearchNavigate call
        /// overwrites them.
        /// </summary>
        public static string Ext { get; set; }
        public static string Kind { get; set; }
        /// <summary>
        /// The same collection is cleared and refilled rather than replaced, so anything bound to
        /// it keeps receiving change notifications.
        /// </summary>
        public ObservableCollection<SpaceListItem> Items { get; private set; }
        private Verification _verification = new Verification();



        /// <summary>
        /// SearchNavigate turns these upper-case, dot-less names into the search extension list.
        /// WMV appears in both the music and the video lists, so selecting both adds it twice.
        /// </summary>
        private List<string> musictype = new List<string>() { "MP3", "WMV", "WAV" };
        private List<string> vediotype = new List<string>() { "WMV", "AVI", "MP4" };
        private List<string> filetype = new List<string>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        private List<string> imagetype = new List<string>() { "JPG", "PNG", "JPEG" };

        /// <summary>
        /// 建構式
        /// </summary>
        public SearchViewModel()
        {
            Items = new ObservableCollection<SpaceListItem>();
        }
        /// <summary>
        /// 儲存的搜尋
        /// </summary>
        public IEnumerable SearchSavedLoadData(IEnumerable syncdata)
        {
            Items.Clear();
            foreach (XElement folder in syncdata)
            {
                // Turns spaces back into '+' before decoding. Base64 uses '+', and if it arrived
                // as spaces the decoder would skip them and produce the wrong bytes.
                string display = folder.Element("display").Value.Replace(" ", "+");
                byte[] displayBytes = Convert.FromBase64String(display);
                string displayName = System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length);
                string response = "";
                CommonFactory comm = new CommonFactory();
                // Only a markid of exactly "1" shows the filled star, and any other value shows
                // the empty one.
                if (folder.Element("markid").Value == "1")
                {
                    response = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    response = "/FenbeTec;component/Images/icon_star_off.png";
                }
                // The same UTF-8 name is decoded again. The first entry of the returned list
                // becomes TypeStr and the second becomes TypeUrl.
                List<string> folderLevel = comm.chkSyncType(System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length));
                double filesize = System.Convert.ToDouble(folder.Element("size").Value);
                filesize = filesize / 1024;
                // The entity's flags are tested in the order music, picture, video, document, and
                // the first true one picks the label. If none is true, kindText stays empty.
                SavedSearchEntity _entity = new SavedSearchEntity(displayName);
                string kindText = "";
                if (_entity.IsMusic)
                {
                    kindText += LocalizedStrings.getString("Search_Music");
                }
                else if (_entity.IsPics)
                {
                    kindText += LocalizedStrings.getString("Search_Picture");
                }
                else if (_entity.IsVideo)
                {
                    kindText += LocalizedStrings.getString("Search_Video");
                }
                else if (_entity.IsDoc)
                {
                    kindText += LocalizedStrings.getString("Search_Doc");
                }
                // For saved searches, CreateDate carries the kind label, not a date.
                Items.Add(new SpaceListItem()
                {
                    FolderID = folder.Element("id").Value,
                    CreateDate = kindText,
                    Size = comm.ConvertSize(System.Convert.ToDecimal(folder.Element("size").Value)),
                    FolderName = _entity.Name,
                    TypeStr = folderLevel[0],
                    TypeUrl = folderLevel[1],
                    MarkUrl = response,
                    MarkID = folder.Element("markid").Value,
                    IsFolder = false,
                });
            }
            IsDataLoaded = true;
            return Items;
        }
        /// <summary>
        /// 瀏覽目錄
        /// </summary>
        public IEnumerable LoadFolderBrowse(IEnumerable syncdata)
        {
            Items.Clear();
            foreach (XElement folder in syncdata)
            {
                // Unlike saved searches, no space-to-plus replacement happens here, so the display
                // value must already be valid base64.
                string display = folder.Element("display").Value;
                byte[] displayBytes = Convert.FromBase64String(display);
                string displayName = System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length);

                string response = "";
                CommonFactory comm = new CommonFactory();
                if (folder.Element("markid").Value == "1")
                {
                    response = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    response = "/FenbeTec;component/Images/icon_star_off.png";
                }
                // The element's local name decides the row type. A "folder" row takes its size
                // from treesize, and any other element is treated as a file, takes its size from
                // size, and gets its type from chkSyncType.
                if (folder.Name.LocalName.Equals("folder"))
                {
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = folder.Element("id").Value,
                        CreateDate = System.Convert.ToDateTime(folder.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = comm.ConvertSize(System.Convert.ToDecimal(folder.Element("treesize").Value)),
                        FolderName = System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = response,
                        MarkID = folder.Element("markid").Value,
                        IsFolder = true,
                    });
                }
                else
                {
                    List<string> folderLevel = comm.chkSyncType(System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length));
                    double filesize = System.Convert.ToDouble(folder.Element("size").Value);
                    filesize = filesize / 1024;
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = folder.Element("id").Value,
                        CreateDate = System.Convert.ToDateTime(folder.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = comm.ConvertSize(System.Convert.ToDecimal(folder.Element("size").Value)),
                        FolderName = System.Text.Encoding.UTF8.GetString(displayBytes, 0, displayBytes.Length),
                        TypeStr = folderLevel[0],
                        TypeUrl = folderLevel[1],
                        MarkUrl = response,
                        MarkID = folder.Element("markid").Value,
                        IsFolder = false,
                    });
                }
            }
            IsDataLoaded = true;
            return Items;
        }
        /// <summary>
        /// 讀取檔案資料
        /// </summary>
        public IEnumerable LoadDataFile(IEnumerable syncdata)
        {
            Items.Clear();
            foreach (XElement folder in syncdata)
            {
                string response = "";
                string Marks = "";
                CommonFactory comm = new CommonFactory();
                // A missing or empty marks element gives MarkID "0" and the empty star. Any other
                // text is kept as the MarkID and shows the filled star.
                if (folder.Element("marks") != null)
                {
                    if (folder.Element("marks").Value != "")
                    {
                        Marks = folder.Element("marks").Value;
                        response = "/FenbeTec;component/Images/icon_star_on.png";
                    }
                    else
                    {
                        Marks = "0";
                        response = "/FenbeTec;component/Images/icon_star_off.png";
                    }
                }
                else
                {
                    Marks = "0";
                    response = "/FenbeTec;component/Images/icon_star_off.png";
                }
                List<string> folderLevel = comm.chkSyncType(folder.Element("rawentryname").Value);
                if (folder.Element("size") != null)
                {
                    double filesize = System.Convert.ToDouble(folder.Element("size").Value);

                    filesize = filesize / 1024;
                }
                // The time value must have at least 14 digits, split 4-2-2-2-2-2 into year, month,
                // day, hour, minute and second, which are joined as "yyyy/MM/dd HH:mm:ss" and
                // parsed. A shorter string makes Substring throw ArgumentOutOfRangeException.
                string strT = folder.Element("time").Value;
                strT = strT.Substring(0, 4) + "/" + strT.Substring(4, 2) + "/" + strT.Substring(6, 2) + " " + strT.Substring(8, 2) + ":" + strT.Substring(10, 2) + ":" + strT.Substring(12, 2);
                DateTime d = System.Convert.ToDateTime(strT);
                // Size becomes an empty string when the element has no size child.
                Items.Add(new SpaceListItem()
                {
                    FolderID = folder.Element("id").Value,
                    CreateDate = d.ToString("yyyy/MM/dd HH:mm:ss"), IsFolder = false,
                    Size = folder.Element("size") != null ? comm.ConvertSize(System.Convert.ToDecimal(folder.Element("size").Value)) : "",
                    FolderName = folder.Element("rawentryname").Value,
                    TypeStr = folderLevel[0],
                    TypeUrl = folderLevel[1],
                    MarkUrl = response,
                    MarkID = Marks,
                });
            }
            IsDataLoaded = true;
            return Items;
        }
        /// <summary>
        /// 讀取目錄資料
        /// </summary>
        public IEnumerable LoadDataFolder(IEnumerable syncdata)
        {
            // Uses the same parsing as LoadDataFile, but every row is marked as a folder with the
            // fixed folder icon, whatever the entry's name.
            Items.Clear();
            foreach (XElement folder in syncdata)
            {
                string response = "";
                string Marks = "";
                CommonFactory comm = new CommonFactory();
                if (folder.Element("marks") != null)
                {
                    if (folder.Element("marks").Value != "")
                    {
                        Marks = folder.Element("marks").Value;
                        response = "/FenbeTec;component/Images/icon_star_on.png";
                    }
                    else
                    {
                        Marks = "0";
                        response = "/FenbeTec;component/Images/icon_star_off.png";
                    }
                }
                else
                {
                    Marks = "0";
                    response = "/FenbeTec;component/Images/icon_star_off.png";
                }
                List<string> folderLevel = comm.chkSyncType(folder.Element("rawentryname").Value);
                if (folder.Element("size") != null)
                {
                    double filesize = System.Convert.ToDouble(folder.Element("size").Value);
                    filesize = filesize / 1024;
                }
                string strT = folder.Element("time").Value;
                strT = strT.Substring(0, 4) + "/" + strT.Substring(4, 2) + "/" + strT.Substring(6, 2) + " " + strT.Substring(8, 2) + ":" + strT.Substring(10, 2) + ":" + strT.Substring(12, 2);
                DateTime d = System.Convert.ToDateTime(strT);
                Items.Add(new SpaceListItem()
                {
                    FolderID = folder.Element("id").Value,
                    CreateDate = d.ToString("yyyy/MM/dd HH:mm:ss"),
                    Size = folder.Element("size") != null ? comm.ConvertSize(System.Convert.ToDecimal(folder.Element("size").Value)) : "",
                    FolderName = folder.Element("rawentryname").Value,
                    TypeStr = "FOLDER",
                    TypeUrl ="/FenbeTec;component/Images/icon_folder.png",
                    MarkUrl = response,
                    MarkID = Marks,
                    IsFolder = true,
                });
            }
            IsDataLoaded = true;
            return Items;
        }
        /// <summary>
        /// 傳入搜尋資訊，並切換至搜尋結果顯示
        /// </summary>
        /// <param name="SearchStr">搜尋字串</param>
        /// <param name="nametype">檢索類型</param>
        /// <param name="fileExtension">副檔名 格式為 1|1|1|1... 參照下方變數列舉 為0或1</param>
        public void SearchNavigate(string SearchStr, string nametype, string fileExtension)
        {
            // fileExtension needs at least four '|'-separated fields, ordered music, video,
            // document, image, or indexing throws. For example, "1|0|0|1" gives "MP3 WMV WAV JPG
            // PNG JPEG " with a trailing space.
            string[] selectedFtype = fileExtension.Split('|');
            string Exts = "";
            if (selectedFtype[0] == "1")
            {

                foreach (string item in musictype)
                {
                    Exts += item + " ";
                }

            }
            if (selectedFtype[1] == "1")
            {

                foreach (string item in vediotype)
                {
                    Exts += item + " ";
                }

            }
            if (selectedFtype[2] == "1")
            {

                foreach (string item in filetype)
                {
                    Exts += item + " ";
                }

            }
            if (selectedFtype[3] == "1")
            {

                foreach (string item in imagetype)
                {
                    Exts += item + " ";
                }

            }
            // The statics are set before navigation so the values are already in place when the
            // results page is created.
            SearchViewModel.Ext = Exts;
            SearchViewModel.KeyWord = SearchStr;
            SearchViewModel.Kind = nametype;
            // Navigates through the root frame, so this works without a reference to the current
            // page.
            Uri toUri = new Uri("/Views/FunctionView/SearchResultList.xaml", UriKind.Relative);
            ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(toUri);
        }
        /// <summary>
        ///  選擇檔案檔案
        /// </summary>
        /// <param name="list">清單物件</param>
        public void SelectItem(IList list)
        {
            // The `as` cast leaves _spacelistitem null when the argument is not a SpaceListItem.
            _spacelistitem = list as SpaceListItem;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // The null check keeps a raise with no subscribers from throwing.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
