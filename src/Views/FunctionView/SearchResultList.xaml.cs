/*
 * Shows the results of a full-text search against the storage service and lets the user act on
 * them. The constructor reads the query text, type and save string from PhoneApplicationService
 * state. With an empty type it runs a folder query, whose completion fills _list with folders and
 * then chains into a file query; with a type set, only the file query runs. Tapping a folder
 * browses into it through InfoRelay, and tapping a file opens it according to its type. Long-press
 * menu actions act on the item captured when the menu opened and, on success, re-run the search or
 * reload the parent folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Com.Webstorage.Api;
using Com.AWS;
using Com.Webstorage.Api.Entity;
using Com.Webstorage.Api.Http;
using Microsoft.Phone.Tasks;
using System.Xml.Linq;
using System.IO;
using System.Text;
using FenbeTec.Model;
using Coding4Fun.Phone.Controls;
using FenbeTec;
using FenbeTec.Views;
using System.Windows.Controls;

namespace FenbeTec.Views.FunctionView
{
    public partial class SearchResultList : PhoneApplicationPage
    {
        /// <summary>
        /// The order of steps matters here. _Progress must exist before the search is started,
        /// because the completion handlers hide it. The three state values must be read before
        /// OpenSearchFolder or OpenSearchFile, since both pass _SearchText and _SearchType to the
        /// server.
        /// </summary>
        public SearchResultList()
        {
            InitializeComponent();

            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Res.LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = Res.LocalizedStrings.getString("app_bar_menu_save");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).Text = Res.LocalizedStrings.getString("app_bar_setting_btn");

            Init();
            _Progress = new UcProgressBarFull();

            // Each key is optional. A missing key leaves the field at its "" initializer, and an
            // empty _SearchType selects the folder-then-file search below.
            if (PhoneApplicationService.Current.State.ContainsKey("SearchText"))
            {
                _SearchText = PhoneApplicationService.Current.State["SearchText"].ToString();
            }

            if (PhoneApplicationService.Current.State.ContainsKey("SearchType"))
            {
                _SearchType = PhoneApplicationService.Current.State["SearchType"].ToString();
            }

            if (PhoneApplicationService.Current.State.ContainsKey("SearchSaveStr"))
            {
                _SearchSaveStr = PhoneApplicationService.Current.State["SearchSaveStr"].ToString();
            }

            // A placeholder menu, so that OnBackKeyPress can read menu.IsOpen before any item has
            // been long-pressed. ContextMenu_Opened replaces it with the menu actually opened.
            menu = new ContextMenu();
            menu.IsOpen = false;
            
            _token = (Application.Current as App).App_Token;
            _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            _searchviewmodel = new SearchViewModel();
            
            // The overlay and the hidden app bar stay in place until a completion handler
            // (ir_ApiCompleted or File_ApiCompleted) restores them.
            _Progress.ShowProgress("", 0, 0);
            ApplicationBar.IsVisible = false;


            // An empty type means "search everything". The folder query runs first, and its
            // handler calls OpenSearchFile, so folders are listed ahead of files in _list.
            if (_SearchType == "")
            {
                OpenSearchFolder();
            }
            else
            {
                OpenSearchFile();
            }

            Loaded += new RoutedEventHandler(MainPage_Loaded);
            
        }

        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each call builds a new SearchServer, so the handler attached here belongs only to this
        /// request. The result is requested in KIND.FOLDER form, with "20" and "" passed as the
        /// next two query arguments.
        /// </summary>
        public void OpenSearchFolder()
        {
            ApplicationBar.IsVisible = false;
            _searchserver = new Com.Webstorage.Api.SearchServer("https://" + _token.Searchserver);
            _searchserver.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _searchserver.sqlQuery(_token.TokenString,
                          _token.Id, _SearchText, "20", "", Com.Webstorage.Api.Entity.FullTextSqlQueryRequest.KIND.FOLDER, _SearchType);
        }

        /// <summary>
        /// Same as OpenSearchFolder, but it asks for KIND.FILE entries and routes the reply to
        /// File_ApiCompleted, which appends to _list rather than replacing it.
        /// </summary>
        public void OpenSearchFile()
        {
            ApplicationBar.IsVisible = false;
            _searchserver = new Com.Webstorage.Api.SearchServer("https://" + _token.Searchserver);
            _searchserver.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(File_ApiCompleted);
            _searchserver.sqlQuery(_token.TokenString,
                                    _token.Id, _SearchText, "20", "", Com.Webstorage.Api.Entity.FullTextSqlQueryRequest.KIND.FILE, _SearchType);
        }

        /// <summary>
        /// _NowFolderRoot is the folder last opened by OpenFolderBrowse and is published to page
        /// state on selection. _ParentFolder is taken from the last browse reply and is reloaded
        /// after a menu action when the title stack is empty.
        /// </summary>
        private string _NowFolderRoot = "",_ParentFolder="",_ParentName="";

        /// <summary>
        /// Converts the server's XML elements into list items. It is used by all three result
        /// handlers: LoadDataFolder, LoadDataFile and LoadFolderBrowse.
        /// </summary>
        private SearchViewModel getfolder = new SearchViewModel();

        /// <summary>
        /// Replaced on every search call, so it always refers to the request currently in flight.
        /// </summary>
        private Com.Webstorage.Api.SearchServer _searchserver;

        /// <summary>
        /// Shared by all long-press actions. Each action assigns a fresh instance, and its
        /// completion handler unsubscribes through this field, so the field must still hold that
        /// instance when the reply arrives.
        /// </summary>
        private Com.Webstorage.Api.InfoRelay _inforelay;

        private SearchViewModel _searchviewmodel;

        private SimpleUpload post;

        /// <summary>
        /// Handles the folder half of the combined search. On success it does not hide the progress
        /// overlay, because it immediately starts the file query, and File_ApiCompleted finishes
        /// the job.
        /// </summary>
        private void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A transport failure ends the chain here, so the file query is never started and the
            // list keeps its previous contents.
            if (e.Error != null)
            {
                _Progress.HideProgress();
                ApplicationBar.IsVisible = true;
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            // Clearing happens only on this path. The file-only path clears _list explicitly
            // before calling OpenSearchFile, because File_ApiCompleted only appends.
            _list.Clear();
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                var items = from c in xdoc.Descendants()
                            where c.Name == "entry"
                            select c;


                // Only elements named "entry" anywhere in the reply are passed on. An empty result
                // adds nothing, and the file query still runs.
                foreach (SpaceListItem x in getfolder.LoadDataFolder(items))
                {
                   _list.Add(x);
                }

                // Chains into the file query. This is what makes the folder search a two-step
                // request, with folders first and then files appended.
                OpenSearchFile();
            }
            else
            {
                MessageBox.Show(_error.SearchServer(root.Element("status").Value));
                _Progress.HideProgress();
                ApplicationBar.IsVisible = true;
            }
        }

        private CommonFactory _comm = new CommonFactory();
        private Token _token = new Token();
        private Verification _verification = new Verification();
        private ErrorCode _error = new ErrorCode();
        #region type
        /// <summary>
        /// Upper-case type lists that SearchList_SelectionChanged checks against TypeStr.ToUpper().
        /// "WMV" appears in both musictype and vediotype, but the music branch is tested first;
        /// both branches open the same media player anyway.
        /// </summary>
        private List<String> musictype = new List<String>() { "MP3", "WMV", "WAV" };
        private List<String> vediotype = new List<String>() { "WMV", "AVI", "MP4", "3GP" };
        private List<String> filetype = new List<String>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        private List<String> imagetype = new List<String>() { "JPG", "PNG", "JPEG" };
        private const String TP_DOCS = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        private const String TP_IMAGE = " jpg gif png jpeg bmp";
        private const String TP_VIDEO = " avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";
        private const String TP_MUSIC = "mp3 aac";
        #endregion

        /// <summary>
        /// Completes every search. It appends file entries to whatever ir_ApiCompleted left in
        /// _list, binds the list, and captures _pagetitle from the page resources, which the menu
        /// handlers and back-key logic rely on later.
        /// </summary>
        private void File_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Unsubscribing with a new delegate instance works because delegates compare equal
                // by target and method.
                _searchserver.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(File_ApiCompleted);
                _Progress.HideProgress();
                ApplicationBar.IsVisible = true;
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                var items = from c in xdoc.Descendants()
                            where c.Name == "entry"
                            select c;

                // An example: if the folder step added 3 items and this reply holds 5 entries,
                // _list ends with 8 items, and _Totle below becomes 8.
                foreach (SpaceListItem x in getfolder.LoadDataFile(items))
                {
                    _list.Add(x);
                }
                // The count covers folders and files together and is shown in the page title next
                // to the search text.
                _Totle = _list.Count;
                SearchList.ItemsSource = _list;

                // _pagetitle stays null until the first successful file search. OnBackKeyPress
                // checks for that case.
                _pagetitle = this.Resources["PageTitleNavigation"] as PageTitleNavigation;
                _pagetitle.GetNowTitle(String.Format(Res.LocalizedStrings.getString("app_search_navtxt"),_Totle,_SearchText),PageTitleNavigation.PAGEEVENT.PEEK);
            }
            else
            {
                MessageBox.Show(_error.SearchServer(root.Element("status").Value));
            }

            // Removing the handler here and on the error path ensures that each SearchServer
            // instance reports to this page at most once.
            _searchserver.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(File_ApiCompleted);

            _Progress.HideProgress();
            ApplicationBar.IsVisible = true;
        }

        /// <summary>
        /// Reloads a folder without touching the app bar or _NowFolderRoot. The menu completion
        /// handlers use it to refresh _ParentFolder after an item changes.
        /// </summary>
        private void OpenFolder(String Folder)
        {
            Com.Webstorage.Api.InfoRelay _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(ir_ApiFolderBrowseCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder,1, (Application.Current as App).App_SettingFileSort, 1);
        }

        /// <summary>
        /// Used when the user taps a folder. It records the folder as _NowFolderRoot so that
        /// SearchList_SelectionChanged can publish it. The local InfoRelay shadows the field, so
        /// the long-press handlers never see this request.
        /// </summary>
        private void OpenFolderBrowse(String Folder)
        {
            ApplicationBar.IsVisible = false;

            Com.Webstorage.Api.InfoRelay _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(ir_ApiFolderBrowseCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder,1, (Application.Current as App).App_SettingFileSort, 1);
            _NowFolderRoot = Folder;
        }

        /// <summary>
        /// Handles both OpenFolder and OpenFolderBrowse. It replaces the list's ItemsSource with
        /// the folder's contents instead of using _list, so the search results are only shown again
        /// when a search is re-run.
        /// </summary>
        private void ir_ApiFolderBrowseCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _Progress.HideProgress();
                ApplicationBar.IsVisible = true;
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                // The reply's parentfolder/id becomes the target that later menu actions reload
                // when the title stack is empty.
                _ParentFolder = root.Element("parentfolder").Element("id").Value;

                var items = from c in xdoc.Descendants()
                            where c.Name == "folder" || c.Name == "file"
                            select c;


                // Both "folder" and "file" elements are collected. Count() runs the query once
                // here, and LoadFolderBrowse enumerates it again.
                if (items.Count() != 0)
                {
                    SearchList.ItemsSource = getfolder.LoadFolderBrowse(items);
                    _pagetitle.GetNowTitle("",PageTitleNavigation.PAGEEVENT.PEEK);
                }
                else
                {

                    // A single MyCollectionItem carries the "folder empty" text. Because it is not
                    // a SpaceListItem, SearchList_SelectionChanged ignores taps on it.
                    List<MyCollectionItem> li = new List<MyCollectionItem>();
                    li.Add(new MyCollectionItem { FolderName = Res.LocalizedStrings.getString("fool_proof_folder_empty") });
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                    SearchList.ItemsSource = li;

                }

            }
            else
            {
                // For a non-zero status, the raw reply text is shown rather than a mapped message.
                MessageBox.Show(e.Result);
            }

            _Progress.HideProgress();

            // The app bar is restored only if it was hidden. OpenFolder leaves it visible, so this
            // path then does nothing.
            if (!ApplicationBar.IsVisible)
            {
                ApplicationBar.IsVisible = true;
            }

        }

        //長按選單
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            // Like every menu action, this works on mysyncitem, the item captured by
            // ContextMenu_Opened. It sends mark "1" for a star; MenuRemoveStar sends "" to clear
            // it. ContextMenu_Opened compares MarkID with "1" to choose which of the two to offer.
            _Progress.ShowProgress("", 120, 5);

            _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "1");
            }
            else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "1");
            }

            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);

        }

        //取消星號
        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "");
            }
            else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "");
            }
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }

        /// <summary>
        /// Shared by add-star and remove-star. On success it refreshes the view. Deep in a search
        /// (title stack of one or more) it re-runs the search; otherwise it reloads _ParentFolder
        /// through OpenFolder.
        /// </summary>
        void Menu_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                // This rule is repeated in the rename and delete handlers, so all three refresh
                // the view in the same way.
                if (_pagetitle.PageTitlestack.Count >= 1)
                {
                    if (_SearchType == "")
                    {
                        OpenSearchFolder();
                    }
                    else
                    {
                        // The file-only search appends to _list, so the old results must be
                        // cleared first. The folder search clears _list itself in ir_ApiCompleted.
                        _list.Clear();
                        OpenSearchFile();                    
                    }
                }
                else
                {
                    OpenFolder(_ParentFolder);
                }
            }
            else
            {
                // Only status "2" produces a message. Any other non-zero status just hides the
                // overlay with no feedback.
                switch (root.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(Res.LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                }
            }

            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }

        protected void MenuShare_click(object sender, RoutedEventArgs e)
        {
            _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            _Progress.ShowProgress("", 150, 5);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "0");
            }
            else
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "0");
            }
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        /// <summary>
        /// Sends the share link by email. For a folder or a file alike, it passes the reply's uri
        /// element to ShareEmail along with the account id.
        /// </summary>
        void Menu_ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                _comm.ShareEmail(_token.Id, root.Element("uri").Value);
            }
            else
            {
                switch (root.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(Res.LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                }
            }

            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        /// <summary>
        /// Holds the second part produced by SplitReName while the prompt is open.
        /// PopRenameCompleted appends it to whatever the user types.
        /// </summary>
        String renameext = "";
        /// <summary>
        /// An example: if SplitReName splits a name into "report" and ".txt", the prompt shows
        /// "report" and the user's "final" is sent as "final.txt". The user therefore edits only
        /// the first part.
        /// </summary>
        private void MenuRename_click(object sender, RoutedEventArgs e)
        {
            String[] name = _comm.SplitReName(mysyncitem.FolderName);
            var renameprompt = new InputPrompt()
            {
                Message = Res.LocalizedStrings.getString("box_msg_rename_folder"),
                Value = name[0],
                IsCancelVisible = true
            };
            renameprompt.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopRenameCompleted);
            renameprompt.Show();
            // This is set after Show(), which is fine because the prompt's Completed event can
            // only fire once the user responds.
            renameext = name[1];
        }

        /// <summary>
        /// Validates the new name before any request is made. A null result returns silently, an
        /// empty string shows the empty-name message, and a value that IsSpac accepts shows the
        /// keyword message.
        /// </summary>
        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result == null) return;
            string result = e.Result;
            if (result != "")
            {
                if (!_verification.IsSpac(result))
                {
                    _inforelay = new Com.Webstorage.Api.InfoRelay(("https://" + _token.Inforelay));
                    _Progress.ShowProgress("", 150, 5);

                    if (mysyncitem.IsFolder)
                    {
                        // Folders and files use different rename calls but share one completion
                        // handler. mysyncitem.FolderID holds the id of either kind.
                        _inforelay.FolderRename(_token.TokenString, _token.Id, mysyncitem.FolderID, result + renameext);
                        _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                    }
                    else
                    {
                        _inforelay.FileRename(_token.TokenString, _token.Id, mysyncitem.FolderID, result+ renameext);
                        _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                    }
                }
                else
                {
                    MessageBox.Show(Res.LocalizedStrings.getString("please_enter_correct_keyword"));
                }
            }
            else
            {
                MessageBox.Show(Res.LocalizedStrings.getString("box_msg_error_file_name_empty"));
            }
        }

        /// <summary>
        /// Mirrors Menu_ApiCompleted on success. Unlike that handler, it maps any non-zero status
        /// through ErrorCode.InfoRelayError instead of only handling "2".
        /// </summary>
        private void RenameFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                if (_pagetitle.PageTitlestack.Count >= 1)
                {
                    if (_SearchType == "")
                    {
                        OpenSearchFolder();
                    }
                    else
                    {
                        _list.Clear();
                        OpenSearchFile();  
                    }
                }
                else
                {
                    OpenFolder(_ParentFolder);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
            _Progress.HideProgress();
        }

        /// <summary>
        /// The confirmation names the item, and only OK starts a request. FileRemove or
        /// FolderRemove is chosen from mysyncitem.IsFolder.
        /// </summary>
        private void MenuDelete_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult resultd = MessageBox.Show(Res.LocalizedStrings.getString("long_click_delete") + "\n" + string.Format(Res.LocalizedStrings.getString("dialog_delete_confirm"), mysyncitem.FolderName),
                                        "BRIVERIA WebStorage",
                                        MessageBoxButton.OKCancel);

            // The overlay is shown before the answer is checked, so the Cancel branch below has to
            // hide it again.
            _Progress.ShowProgress("", 150, 5);

            if (resultd == MessageBoxResult.OK)
            {
                _inforelay = new Com.Webstorage.Api.InfoRelay(("https://" + _token.Inforelay));



                if (!mysyncitem.IsFolder)
                {
                    _inforelay.FileRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                }
                else
                {
                    _inforelay.FolderRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                }
            }
            else
            {
                _Progress.HideProgress();
            }
        }

        /// <summary>
        /// On success it does not hide the overlay itself. The re-run search or folder reload it
        /// starts hides the overlay in that request's completion handler.
        /// </summary>
        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                if (_pagetitle.PageTitlestack.Count >= 1)
                {
                    if (_SearchType == "")
                    {
                        OpenSearchFolder();
                    }
                    else
                    {
                        _list.Clear();
                        OpenSearchFile();
                    }
                }
                else
                {
                    OpenFolder(_ParentFolder);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
                _Progress.HideProgress();
            }
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
        }

        /// <summary>
        /// Requests the same share code as MenuShare_click. The reply goes to
        /// Menu_SharecodeCompleted, which shows the code on screen instead of emailing a link.
        /// </summary>
        protected void MenuGetShareCode_click(object sender, RoutedEventArgs e)
        {
            _inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            _Progress.ShowProgress("", 150, 5);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "0");
            }
            else
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "0");
            }
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }


        /// <summary>
        /// On success it displays the reply's sharecode element through a format string. Only
        /// status "2" produces an error message.
        /// </summary>
        private void Menu_SharecodeCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement root = xdoc.Root;

            if (root.Element("status").Value == "0")
            {
                MessageBox.Show(string.Format(Res.LocalizedStrings.getString("boxmsg_get_share_code"),
                    root.Element("sharecode").Value));
            }
            else
            {
                switch (root.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(Res.LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                }
            }

            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }

        /// <summary>
        /// Opens the tapped item. Folders are browsed in place, while music, video, images and
        /// documents are handed to the media player, PhotoViewer or the browser. The chosen folder
        /// root and item id are then stored in page state for the next page.
        /// </summary>
        private void SearchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex to -1 at the end raises this event again, and this guard ends
            // that second call. It also skips the placeholder item shown for an empty folder.
            if (SearchList.SelectedIndex == -1 || !(e.AddedItems[0] is SpaceListItem))
                return;

            var itemSelected = e.AddedItems[0] as SpaceListItem;

            if (itemSelected.IsFolder)
            {
                _Progress.ShowProgress("", 30, 5);
                _pagetitle.GetNowTitle(itemSelected.FolderName, PageTitleNavigation.PAGEEVENT.PUSH);
                OpenFolderBrowse(itemSelected.FolderID);
            }
            else if (musictype.Contains(itemSelected.TypeStr.ToUpper()))
            {
                // Files are streamed through the webrelay direct-download address, which is built
                // from the session token and the item's FolderID. The same address form is used
                // for video and documents.
                String MusicUrl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237" +
                                "&fi=" + itemSelected.FolderID + "&pv=1";

                MediaPlayerLauncher media = new MediaPlayerLauncher();
                media.Media = new Uri(MusicUrl, UriKind.Absolute);
                media.Location = MediaLocationType.Data;
                media.Controls = MediaPlaybackControls.All;
                media.Show();
            }
            else if (imagetype.Contains(itemSelected.TypeStr.ToUpper()))
            {
                // Image viewing gets its target from the "FolderID" state entry written further
                // down in this method.
                NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
            }
            else if (vediotype.Contains(itemSelected.TypeStr.ToUpper()))
            {
                //影片
                String VideoUrl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237" +
                                "&fi=" + itemSelected.FolderID + "&pv=1";

                MediaPlayerLauncher media = new MediaPlayerLauncher();
                media.Media = new Uri(VideoUrl, UriKind.Absolute);
                media.Location = MediaLocationType.Data;
                media.Controls = MediaPlaybackControls.All;
                media.Show();
            }
            else if (filetype.Contains(itemSelected.TypeStr.ToUpper()))
            {
                // Documents open in the system browser through WebBrowserTask rather than inside
                // the app.
                String FileUrl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237" +
                                "&fi=" + itemSelected.FolderID + "&pv=1";

                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(FileUrl, UriKind.Absolute);
                webBrowserTask.Show();
            }
           
            else
            {
                MessageBox.Show(Res.LocalizedStrings.getString("Msg_file_type_not_support"));
            }

            // The state dictionary rejects a duplicate Add, so any existing entry is removed
            // before it is re-added. These values are written for every selection, including
            // folders and unsupported types.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
            }
            PhoneApplicationService.Current.State.Add("NowFolderRoot", _NowFolderRoot);

            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                PhoneApplicationService.Current.State.Remove("FolderID");
            }
            PhoneApplicationService.Current.State.Add("FolderID", itemSelected.FolderID);

            // Clearing the selection lets the same item be tapped again. The event it raises
            // returns at the guard.
            SearchList.SelectedIndex = -1;
        }

        #region background thread

        /// <summary>
        /// The progress overlay shared by every request on this page. The BackgroundWorker below
        /// updates it only through ProgressChanged and RunWorkerCompleted.
        /// </summary>
        private UcProgressBarFull _Progress;
        private BackgroundWorker _BackWorker;
        private bool gIsIndeterminate;


        /// <summary>
        /// Wires the worker's three events once. The worker reports progress and accepts
        /// cancellation requests.
        /// </summary>
        private void Init()
        {
            _BackWorker = new BackgroundWorker();
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Updates to the overlay are marshalled onto the UI thread through the Dispatcher.
        /// </summary>
        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }

        /// <summary>
        /// Hides the overlay on the UI thread when the worker finishes.
        /// </summary>
        private void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }

        /// <summary>
        /// When gIsIndeterminate is false, it reports stepped progress with a one-second sleep
        /// between steps; otherwise it sleeps once. Cancellation is checked only before the work
        /// starts.
        /// </summary>
        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    // Do the work here, check the BackgroundWorker CancellationPending
                    // to determine when to stop, and post back progress updates
                    for (int i = 0; i < 100; i++)
                    {
                        // This line and the loop's own increment together advance i by 11 each
                        // pass, so the reported values run 10, 21, 32 and so on.
                        i = i + 10;
                        _BackWorker.ReportProgress(i);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }

        }

        #endregion background thread

        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = false;
        }

        /// <summary>
        /// Back is consumed in steps. An open context menu is closed first; after that, in a folder
        /// search, each press pops one title level and re-runs the search until the stack empties.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (menu.IsOpen)
            {
                menu.IsOpen = false;
                e.Cancel = true;
                return;
            }

            // For a typed (file-only) search, or before any result has set _pagetitle, the press
            // is not cancelled and the page is left normally.
            if (_SearchType != "" || _pagetitle == null)
            {
                _Progress.HideProgress();
                return;
            }

            _Progress.ShowProgress("", 30, 5);

            // With nothing to pop, the press goes through and the page is left.
            if (_pagetitle.PageTitlestack.Count == 0)
            {
                return;
            }

            // Pops one level. If levels remain, the search is re-run and the navigation is
            // cancelled; if the pop empties the stack, the overlay is hidden and the page is left.
            _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.POP);

            if (_pagetitle.PageTitlestack.Count >= 1)
            {
                if (_SearchType == "")
                {
                    OpenSearchFolder();
                }
                else
                {
                    OpenSearchFile();
                }
                e.Cancel = true;
                return;

            }
            else
            {
                _Progress.HideProgress();
            }
        }

        private void AppSearch_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Saves the current search by uploading an empty stream named after _SearchSaveStr. The
        /// app bar stays hidden until po_UploadCompleted runs.
        /// </summary>
        private void AppSave_Click(object sender, EventArgs e)
        {
            ApplicationBar.IsVisible = false;
            _Progress.ShowProgress(Res.LocalizedStrings.getString("progress_msg_uploading"), 0, 0);

            // "rn" carries the name as Base64 of its UTF-8 bytes, then URI-escaped. For example,
            // "ab" (bytes 0x61 0x62) becomes "YWI=".
            Dictionary<String, Object> parameters = new Dictionary<String, Object>{
                {"at", System.Net.HttpUtility.UrlEncode(new Com.Webstorage.Api.Entity.Attribute().ToString())},
                {"pa","-13"},
                {"rn",Uri.EscapeUriString(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_SearchSaveStr)))},
                {"filename",Uri.EscapeUriString(_SearchSaveStr)},
                {"udata", new MemoryStream()},
            };

            // The upload object is kept in a field so that po_UploadCompleted can detach its
            // handler afterwards.
            post = new SimpleUpload { url = "https://" + _token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237", parameters = parameters };
            post.UploadCompleted += new SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
            post.Submit();
        }

        int _Totle;

        /// <summary>
        /// Every outcome restores the app bar and hides the overlay. A server status is mapped
        /// through WebRelayError, while a transport error or null result shows the generic server
        /// message.
        /// </summary>
        void po_UploadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error == null && e.Result != null)
            {
                XDocument xdoc = XDocument.Parse(e.Result);
                XElement root = xdoc.Root;
                if (root.Element("status").Value == "0")
                {
                    _Progress.HideProgress();
                    ApplicationBar.IsVisible = true;
                }
                else
                {
                    ApplicationBar.IsVisible = true;
                    _Progress.HideProgress();
                    MessageBox.Show(_error.WebRelayError(root.Element("status").Value));
                }
            }
            else
            {
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
            }

            post.UploadCompleted -= new SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
        }

        private void AppSetting_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
        }

        private ContextMenu menu;

        /// <summary>
        /// Captures the long-pressed item into mysyncitem, which every menu action then uses. It
        /// also turns the first menu entry into either add-star or remove-star.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The opened menu's DataContext is the bound item; the matching ListBoxItem is found
            // through the list's container generator.
            ListBoxItem lbItem = SearchList.ItemContainerGenerator.ContainerFromItem((sender as ContextMenu).DataContext) as ListBoxItem;
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            mysyncitem = lbItem.DataContext as SpaceListItem;
            if (mysyncitem == null)
            {
                menu.IsOpen = false;
                return;
            }

            // The first entry is reused for both star actions, so its text and handler must be
            // reset each time the menu opens.
            MenuItem AddstarMI = menu.Items[0] as MenuItem;
            menu.IsOpen = true;

            // MarkID "1" means already starred, matching the mark value that MenuAddStar_click
            // sends.
            if (mysyncitem.MarkID == "1")
            {
                if (AddstarMI != null)
                {
                    // Both handlers are removed before one is added, so that reopening the menu
                    // never leaves two Click handlers attached.
                    AddstarMI.Click -= MenuAddStar_click;
                    AddstarMI.Click -= MenuRemoveStar_click;
                }
                AddstarMI.Header = Res.LocalizedStrings.getString("long_click_remove_star");
                AddstarMI.Click += MenuRemoveStar_click;
            }
            else
            {
                if (AddstarMI != null)
                {
                    AddstarMI.Click -= MenuAddStar_click;
                    AddstarMI.Click -= MenuRemoveStar_click;
                }
                AddstarMI.Header = Res.LocalizedStrings.getString("long_click_add_star");
                AddstarMI.Click += MenuAddStar_click;
            }

        }

        /// <summary>
        /// Set only by ContextMenu_Opened and read by every menu action and its prompt, so those
        /// actions always act on the last long-pressed item.
        /// </summary>
        private SpaceListItem mysyncitem;

        /// <summary>
        /// Null until File_ApiCompleted first succeeds. Its PageTitlestack count decides whether
        /// the refresh after a menu action re-runs the search or reloads the parent folder.
        /// </summary>
        private PageTitleNavigation _pagetitle;

        /// <summary>
        /// Holds the X coordinate at which the last list manipulation began.
        /// </summary>
        private double listselectpoint;

        private void SearchList_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            listselectpoint = e.ManipulationOrigin.X;
        }

        private String _SearchText="";

        private String _SearchType = "";

        private String _SearchSaveStr = "";

        /// <summary>
        /// Accumulates search results across the folder and file steps. It is cleared in
        /// ir_ApiCompleted or just before a file-only re-run.
        /// </summary>
        private List<SpaceListItem> _list=new List<SpaceListItem>() ;
    }
}
