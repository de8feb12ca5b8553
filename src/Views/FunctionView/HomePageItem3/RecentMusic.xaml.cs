/*
 * Lists the user's music files found by a search-server query, plays a tapped file in the system
 * media player, and offers star, share, share-code, rename and delete actions on a long-pressed
 * item. The constructor reads the session token from the App, builds InfoRelay and SearchServer
 * clients and starts the first music query. ir_ApiCompleted turns the XML reply into grouped list
 * data and a background-audio track list stored on the App. Each remote action follows one
 * pattern: show progress, call a shared client, attach a completion handler that checks the XML
 * status, hide progress and detach itself. The item acted on is whichever one
 * ListBoxItem_MouseEnter last stored in _recentitem.
 */
namespace FenbeTec.Views.FunctionView.HomePageItem3
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Tasks;
    using Microsoft.Phone.Shell;
    using System.Threading;
    using Coding4Fun.Phone.Controls;
    using System.Xml.Linq;
    using Com.Webstorage.Api;
    using Com.Webstorage.Api.Entity;
    using FenbeTec.Model;
    using System.Windows.Controls;
    using Microsoft.Phone.BackgroundAudio;
    using Api = Com.Webstorage.Api;

    public partial class RecentMusic : PhoneApplicationPage
    {

        /// <summary>
        /// Space-separated extension lists; only TP_MUSIC is passed to a query here, by the
        /// constructor, while OpenFolder builds its own type string from musictype.
        /// </summary>
        private const String TP_DOCS = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        private const String TP_IMAGE = " jpg gif png jpeg bmp";
        private const String TP_VIDEO = " avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";
        private const String TP_MUSIC = "mp3 aac";


        /// <summary>
        /// Page address that Search_Click and Setting_Click navigate to, and that HandleCompleted
        /// reuses.
        /// </summary>
        private string _Url = "";
        /// <summary>
        /// Value handed to OpenFolder by the refresh and post-action handlers; OpenFolder only
        /// records it and runs the same music query whatever it holds.
        /// </summary>
        private string _NowFolderRoot = "";
        private string _ParentFolder = "";
        /// <summary>
        /// Turns the reply's entry elements into grouped RecentItem data for the list and for the
        /// audio track list.
        /// </summary>
        private RecentMusicViewModel _recentmusic = new RecentMusicViewModel();
        private Token _token = new Token();
        /// <summary>
        /// Item targeted by the context-menu actions; it is replaced each time the pointer enters a
        /// list row, so menu handlers act on the last row touched.
        /// </summary>
        private RecentItem _recentitem = new RecentItem();
        private CommonFactory _comm = new CommonFactory();
        private Verification _verification = new Verification();
        private ErrorCode _error = new ErrorCode();

        /// <summary>
        /// Created in Init, so Init must run before any ShowProgress call in the constructor.
        /// </summary>
        private UcProgressBar _Progress;
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// Chooses the DoWork branch: false gives stepped progress reports, true a single
        /// one-second wait.
        /// </summary>
        private bool gIsIndeterminate;
        private String _FirstCountStr = "";
        /// <summary>
        /// Upper-case music extensions that OpenFolder joins into the query's type string, for
        /// example "MP3 AAC ".
        /// </summary>
        private List<string> musictype = new List<string>() { "MP3", "AAC" };
        private List<string> vediotype = new List<string>() { "WMV", "AVI", "MP4","WAV" };
        private List<string> filetype = new List<string>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        private List<string> imagetype = new List<string>() { "JPG", "PNG", "JPEG" };

        private Api.SearchServer _searchserver;
        private Api.InfoRelay _inforelay;

        /// <summary>
        /// Replaced by the menu instance that raised ContextMenu_Opened, so contexmenu_Closed
        /// closes the menu that was last opened.
        /// </summary>
        private ContextMenu menu;
        private ITransition transition;

        private int _listEmpt = 0;
        private String renameext = "";

        /// <summary>
        /// Horizontal position where the last list manipulation began, set by
        /// RecentFileList_ManipulationStarted.
        /// </summary>
        private double listselectpoint;
        public RecentMusic()
        {
            InitializeComponent();
            // Init must come first because it creates _Progress, which is used a few lines below.
            Init();


            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_refresh_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_setting_btn");
            // The app bar stays hidden until the first query reply arrives; both branches of
            // ir_ApiCompleted show it again.
            ApplicationBar.IsVisible = false;
            _Progress.ShowProgress("", 0, 0);

            

            // Session data shared across the app; its TokenString and Id go with every request,
            // and its host names form the client base URLs.
            _token = (App.Current as App).App_Token;
            _inforelay = new Api.InfoRelay("https://" + _token.Inforelay);
            _searchserver = new Api.SearchServer("https://" + _token.Searchserver);

            // Subscribed before the query starts so the reply cannot arrive unhandled;
            // ir_ApiCompleted detaches itself once it has run.
            _searchserver.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _searchserver.sqlQuery(_token.TokenString, _token.Id, "", "20", "0", FullTextSqlQueryRequest.KIND.FILE,TP_MUSIC);
            _Progress.ShowProgress("", 30, 0);
            // Placeholder menu so contexmenu_Closed has an instance to close even before any menu
            // has opened.
            menu = new ContextMenu();
            menu.IsOpen = false;
        }

        private void Init()
        {
            _Progress = new UcProgressBar();
            // Cancellation is only checked once, at the start of DoWork, so a cancel request
            // during the loop does not stop it.
            _BackWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);
        }

        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
                // Progress events are marshalled to the UI thread before the progress bar is
                // touched.
                this.Dispatcher.BeginInvoke(() =>
                {
                    _Progress.ProgressValue = e.ProgressPercentage;
                });
        }

        private void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }

        /// <summary>
        /// Only hides an indeterminate progress bar; the event is not cancelled, so back navigation
        /// still goes ahead.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (_Progress.IsIndeterminate)
            {
                _Progress.HideProgress();
            }
        }

        

        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    // Each pass adds 10 and then the loop adds 1, so ten reports go out one second
                    // apart: 10, 21, 32, 43, 54, 65, 76, 87, 98 and finally 109 before i reaches
                    // 110 and the loop ends.
                    for (int i = 0; i < 100; i++)
                    {
                        i += 10;
                        _BackWorker.ReportProgress(i);
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
        }

        private void ir_ApiCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            // On a transport error the app bar is shown again and the handler detaches itself, so
            // a later OpenFolder call can attach it again cleanly.
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                _searchserver.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
                return;
            }
            //response
            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            // A status of "0" means success; any other code is turned into a message by
            // ErrorCode.InfoRelayError.
            if (rootElement.Element("status").Value == "0")
            {
                var entryList = from c in document.Descendants() where c.Name == "entry" select c;
                IEnumerable groupedByCustomList = _recentmusic.LoadData(entryList);
                //微軟後台播放音樂存成List
                AudioTrack track = new AudioTrack();
                // One list is shared by all groups, so after the loops it holds one track per
                // entry across every group, and the last assignment to the App holds the full
                // list.
                List<AudioTrack> tracks = new List<AudioTrack>();
                foreach (Group<RecentItem> item in groupedByCustomList)
                {
                    List<RecentItem> myMusicAndPhotoList = item.Items as List<RecentItem>;
                    String DownloadFilePath = "";
                    foreach (RecentItem c in myMusicAndPhotoList)
                    {
                        //接完整路徑及檔名
                        DownloadFilePath = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + c.FileID + "&pv=1";
                        // Each track streams from the web-relay direct-download URL for that file
                        // ID; title, artist, album and art are fixed values, not taken from the
                        // file.
                        tracks.Add(     new AudioTrack(
                                        new Uri(DownloadFilePath),                    /* Source */
                                        "Ringtone 1",                          /* Title */
                                        "Windows Phone",             /* Artist */
                                        "Windows Phone Ringtones",   /* Album */
                                        new Uri("shared/media/Ring01.jpg", UriKind.Relative) /* Album art */
                                        ));
                    }
                    (App.Current as App).App_MusicAndPhotoList = tracks;
                      
                }
                // LoadData runs again on the same entries, and OrderByList orders that result
                // before it is bound to the list.
                RecentMusicList.ItemsSource = _comm.OrderByList(_recentmusic.LoadData(entryList));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _Progress.HideProgress();

            // Re-shows the app bar the constructor hid, covering the first load.
            if (!ApplicationBar.IsVisible)
            {
                ApplicationBar.IsVisible = true;
            } 

            // A delegate built from the same method on the same instance compares equal, so this
            // removes the subscription added earlier.
            _searchserver.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
        }

        //建立資料夾完成後
        private void NewFileFolder_ApiCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(NewFileFolder_ApiCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            if (rootElement.Element("status").Value == "0")
            {
                // On success the music query runs again so the list shows the change.
                OpenFolder(_NowFolderRoot);               
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }

            // Detaching is needed because _inforelay is shared: otherwise this handler would also
            // run for the reply of the next InfoRelay call.
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(NewFileFolder_ApiCompleted);
            _Progress.HideProgress();
        }

        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            
            _Progress.ShowProgress("", 120, 5);
            // A mark value of "1" stars the item; MenuRemoveStar_click sends an empty value to
            // clear it.
            _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, _recentitem.FileID, "1");
            // The handler is attached right after the request starts and depends on the reply
            // coming back asynchronously.
            _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
           
        }

        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, _recentitem.FileID, "");
            _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
            
        }

        //標星取消星星完成後
        private void Menu_ApiCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            // After a star change the query runs again so each item's MarkID, and with it the menu
            // label, is current.
            if (rootElement.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }





        protected void MenuShare_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            // Requests a share link for the selected file; the completion handler takes its uri
            // element and hands it to ShareEmail.
            _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, _recentitem.FileID, "0");
            _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        //分享檔案
        private void Menu_ShareCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            if (rootElement.Element("status").Value == "0")
            {
                // The uri element holds the link, which is sent with the account Id to the e-mail
                // share helper.
                _comm.ShareEmail(_token.Id, rootElement.Element("uri").Value);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Uses the menu that raised the event, whose first item is the star toggle.
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            MenuItem _Star = menu.Items[0] as MenuItem;
            // MarkID "1" means starred, so the first item offers removal; otherwise it offers
            // adding.
            if (_recentitem.MarkID == "1")
            {
                if (_Star != null)
                {
                    // Both handlers are removed before one is added, so repeated openings never
                    // stack click handlers or leave the wrong action attached.
                    _Star.Click -= MenuRemoveStar_click;
                    _Star.Click -= MenuAddStar_click;
                }
                _Star.Header = FenbeTec.Res.LocalizedStrings.getString("long_click_remove_star");                                       
                _Star.Click += MenuRemoveStar_click;
            }
            else {
                if (_Star != null)
                {
                    _Star.Click -= MenuAddStar_click;
                    _Star.Click -= MenuRemoveStar_click;
                }
                _Star.Header = FenbeTec.Res.LocalizedStrings.getString("long_click_add_star");
                _Star.Click += MenuAddStar_click;
            }	
        }

        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = false;
        }
            
        protected void MenuRename_click(object sender, RoutedEventArgs e)
        {
            // Splits the name into two parts: the first is shown for editing, the second is kept
            // in renameext and added back unchanged on confirm.
            string[] filename = _comm.SplitReName(_recentitem.FileName);
            InputPrompt prompt = new InputPrompt
            {
                Message = FenbeTec.Res.LocalizedStrings.getString("box_msg_rename_folder"),

                Value = filename[0],
                IsCancelVisible = true
            };
           
            prompt.Completed += PopRenameCompleted;
            prompt.Show();
            // Saved for PopRenameCompleted, which appends it to the entered name.
            renameext = filename[1];
        }


        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // if null it just no return
            if (e.Result == null)
                return;

            // A null result returns early above; an empty string and a name that IsSpac rejects
            // each produce their own message instead of a request.
            string result = e.Result;

            if (result != "")
            {

                if (!_verification.IsSpac(result))
                {
                    _Progress.ShowProgress("", 150, 5);
                    // The new name is the entered text plus the kept second part, so the user
                    // edits only the first part.
                    _inforelay.FileRename(_token.TokenString, _token.Id, _recentitem.FileID, result + renameext);
                    _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                }
                else
                {
                    MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("please_enter_correct_keyword"));
                }
            }
            else
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("box_msg_error_file_name_empty"));
            }
        }

        //更改檔案完成後
        private void RenameFileFolder_ApiCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            if (rootElement.Element("status").Value == "0")
            {
                // The list is reloaded so the new name appears.
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
            _Progress.HideProgress();
        }

                protected void MenuDelete_click(object sender, RoutedEventArgs e)
        {
            
            // The file name is put into the localized confirm text; nothing is removed unless the
            // user presses OK.
            MessageBoxResult result = MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("long_click_delete") + "\n" + String.Format(FenbeTec.Res.LocalizedStrings.getString("dialog_delete_confirm"), _recentitem.FileName), "BRIVERIA WebStorage", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
            _Progress.ShowProgress("", 150, 5);
            // The selected file's ID goes to FolderRemove, and Menu_DeleteCompleted refreshes the
            // list on success.
            _inforelay.FolderRemove(_token.TokenString, _token.Id, _recentitem.FileID);
            _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
            }
        }

        //刪除檔案完成後
        private void Menu_DeleteCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            if (rootElement.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
        }

        protected void MenuGetShareCode_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            // Asks for the same share data as MenuShare_click, but the completion handler shows
            // the sharecode element in a message box instead of sending an e-mail.
            _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, _recentitem.FileID, "0");
            _inforelay.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }

        //取得分享代碼完成後
        private void Menu_SharecodeCompleted(object sender, Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
                return;
            }

            XDocument document = XDocument.Parse(e.Result);
            var rootElement = document.Root;

            if (rootElement.Element("status").Value == "0")
            {
                // Puts the returned share code into the localized message text.
                MessageBox.Show(String.Format(FenbeTec.Res.LocalizedStrings.getString("boxmsg_get_share_code"), rootElement.Element("sharecode").Value));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(rootElement.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }

        //釘選桌面
        private void Pin_Click(object sender, EventArgs e)
        {

            // Looks for a pinned tile that opens the recent-files page; null means none has been
            // pinned yet.
            var AccountsTile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.ToString().Equals("/Views/FunctionView/HomePageItem3/RecentFile.xaml"));
            // The first active tile is the application's main tile, which is updated with the same
            // data when the secondary tile is first created.
            ShellTile WebStorageTile = ShellTile.ActiveTiles.First();
            var tileData = new StandardTileData
            {
                Title = "BRIVERIA WebStorage",
                BackTitle = FenbeTec.Res.LocalizedStrings.getString("Attr_recent_changes"),
                BackBackgroundImage = null,
                BackContent = _FirstCountStr,

            };
            // With no such tile, one is created pointing at the recent-files page; if it exists,
            // it is updated with different title and background data.
            if (AccountsTile == null)
            {
                // Create the tile
                if (WebStorageTile != null)
                {
                    WebStorageTile.Update(tileData);
                    ShellTile.Create(new Uri("/Views/FunctionView/HomePageItem3/RecentFile.xaml", UriKind.Relative), tileData);
                }
            }
            else
            {
                
                // Update the tile
                var tile = new StandardTileData
                {
                    Title = "First Expenses",
                    BackgroundImage = new Uri("isostore:/Shared/ShellContent/Title.jpg", UriKind.Absolute),
                    BackBackgroundImage = null,
                    BackContent = this._FirstCountStr,

                };
                AccountsTile.Update(tile);
            }
        }

        private void Refresh_Click(object sender, EventArgs e)
        {
           
            // Shows progress before the query; ir_ApiCompleted hides it again on every path.
            _Progress.ShowProgress("", 150, 5);
            OpenFolder(_NowFolderRoot);
        }
        
        private void Search_Click(object sender, EventArgs e)
        {

            _Url = "/Views/FunctionView/SearchPage.xaml";
            NavigationService.Navigate(new Uri(_Url, UriKind.Relative));


        }

        private void Setting_Click(object sender, EventArgs e)
        {

            _Url = "/Views/Settings.xaml";
            NavigationService.Navigate(new Uri(_Url, UriKind.Relative));

        }

        /// <summary>
        /// Records the row touched before a long press opens its context menu; this is how every
        /// menu action knows its target.
        /// </summary>
        private void ListBoxItem_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            _recentitem = item.DataContext as RecentItem;
            

        }


        private void OpenFolder(String Folder)
        {
           
            // Removing first and then adding leaves exactly one subscription whether or not
            // ir_ApiCompleted was still attached.
            _searchserver.ApiCompleted -= new Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _searchserver.ApiCompleted += new Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            String type = "";
            // Joins the music types with a trailing space each, giving "MP3 AAC " for the current
            // list.
            foreach (string tp in musictype) {
                type = type + tp + " ";
            }
            

            // Same arguments as the constructor's query except the type string built above.
            _searchserver.sqlQuery(_token.TokenString, _token.Id, "", "20", "0", FullTextSqlQueryRequest.KIND.FILE,type);
            _NowFolderRoot = Folder;
        }

         /// <summary>
         /// Navigates to the page last stored in _Url.
         /// </summary>
         void HandleCompleted(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri(_Url, UriKind.Relative));
        }

         private void RecentFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {
             // Deselecting also raises the event, with no added items; those calls are ignored.
             if (e.AddedItems.Count == 0)
                 return;

             // LongListSelector wraps each entry in a LongListSelectorItem, so the RecentItem is
             // read from its Item.
             var li = e.AddedItems[0] as Microsoft.Phone.Controls.LongListSelector.LongListSelectorItem;
             var recentFile = li.Item as RecentItem;
                 
             // Same direct-download URL form as the audio tracks built in ir_ApiCompleted, for the
             // tapped file's ID.
             var fileLink = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + recentFile.FileID + "&pv=1";
             var mpl = new MediaPlayerLauncher();
             mpl.Media = new Uri(fileLink, UriKind.Absolute);
             mpl.Location = MediaLocationType.Data;
             // Opens the system media player with every playback control enabled.
             mpl.Controls = MediaPlaybackControls.All;
             mpl.Show();
             
         }

         private void RecentFileList_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
         {
             // Only the X coordinate of the starting point is kept.
             listselectpoint = e.ManipulationOrigin.X;
         }

    }
}
