/*
 * A phone page that browses the backup folder tree on the storage service and acts on the selected
 * entry. Every listing goes through OpenFolder. Its reply in ir_ApiCompleted fills the list
 * through BackUpDataViewModel and records the parent folder id in the shared PageTitleNavigation
 * resource. The back key walks up that chain until the parent id is empty or "0", then returns
 * home. Tapping an entry opens a subfolder, launches a player or browser on a direct-download
 * address, or opens the photo viewer, and saves the current folder in application state so the
 * page can reopen it on load. A long-press menu stars, unstars or shares an entry through one
 * shared InfoRelay whose completion handler is attached per request and detached when its reply is
 * handled.
 */
namespace FenbeTec.Views.FunctionView.HomePageItem1
{
    using FenbeTec.Res;
    using FenbeTec;
    using FenbeTec.Model;
    using FenbeTec.Models.DataModel;
    using Microsoft.Phone.Controls;
    using Microsoft.Phone.Shell;
    using Microsoft.Phone.Tasks;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Xml.Linq;

    public partial class BackedUpDataPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created in Init and shown as a popup while a request is pending. The completion paths
        /// hide it.
        /// </summary>
        private UcProgressBar _Progress;
        private string _Url = "";
        private ErrorCode _error = new ErrorCode();
        private System.ComponentModel.BackgroundWorker _BackWorker;
        private bool gIsIndeterminate;
        /// <summary>
        /// Shared by the context-menu actions, which add and remove their own completion handlers
        /// per request. OpenFolder instead builds a fresh instance for each browse.
        /// </summary>
        private Com.Webstorage.Api.InfoRelay _inforelay;
        private BackUpDataViewModel getfolder = new BackUpDataViewModel();
        /// <summary>
        /// Set when the context menu opens and read by every menu click handler, so each action
        /// applies to the entry that was long-pressed.
        /// </summary>
        private SpaceListItem mysyncitem;
        private ContextMenu _menu;
        private CommonFactory _comm = new CommonFactory();
        private FenbeTec.Model.Token _token = new FenbeTec.Model.Token();
        private Verification _verification = new Verification();
        private PageTitleNavigation _pagetitle;
        private Stack<string> _pageTitlestack = new Stack<string>();
        /// <summary>
        /// Compared against the upper-cased TypeStr. WMV appears in both this list and the video
        /// list; the music branch is tested first, and both branches launch the same player.
        /// </summary>
        private List<string> musictype = new List<string>{"MP3","WMV"};
        private List<string> vediotype =  new List<string>{"WMV", "AVI","MP4"};
        private List<string> filetype = new List<string> { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        private List<string> imagetype = new List<string> { "JPG", "PNG", "JPEG" };
        private double listselectpoint;

        public BackedUpDataPage()
        {
            InitializeComponent();

            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = LocalizedStrings.getString("app_bar_refresh_btn");
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[1]).Text = LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[2]).Text = LocalizedStrings.getString("app_bar_setting_btn");

            // The app-wide token supplies the relay host names, token string and user id sent with
            // every request on this page, so it must be set before the page is built.
            this._token = (Application.Current as FenbeTec.App).App_Token;
            this._inforelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            
           
            // Init must run before ShowProgress a few lines below, because it creates the progress
            // control.
            Init();

            _menu = new ContextMenu();
            _menu.IsOpen = false;
            ApplicationBar.IsVisible = false;
            _Progress.ShowProgress("", 25, 5);


            //設定各個頁面或功能所對應title bar顯示的名字
            _pagetitle = Resources["PageTitleNavigation"] as PageTitleNavigation;
            // Both ids start at "0", which OnBackKeyPress treats as the top. Backing out before
            // any reply arrives therefore navigates home.
            _pagetitle.OriginalFolderID = "0";
            _pagetitle.ParentFolderID = "0";
            
            _pagetitle.GetNowTitle(LocalizedStrings.getString("Space_MyBackups"), PageTitleNavigation.PAGEEVENT.PUSH);
            // Requests the fixed starting listing under the title pushed just above.
            this.OpenFolder("-3");
             
             this.Loaded += new RoutedEventHandler(MainPage_Loaded);
           
        }

        /// <summary>
        /// On returning from a viewer or player, the folder saved under NowFolderRoot by
        /// BackUpList_SelectionChanged is reopened. It also serves as the parent id until the
        /// browse reply supplies the real one.
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
           
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                this._pagetitle.ParentFolderID = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();
                this.OpenFolder(PhoneApplicationService.Current.State["NowFolderRoot"].ToString());
            }
        }

        /// <summary>
        /// Each call builds a new InfoRelay with ir_ApiCompleted attached, so separate browses
        /// reply on separate instances. NowFolderID is updated as soon as the request is sent, so
        /// refresh and mark actions use the requested folder even while its listing is still
        /// loading.
        /// </summary>
        private void OpenFolder(string Folder)
        {

            Com.Webstorage.Api.InfoRelay ir = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            ir.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            ir.FolderBrowse(_token.TokenString, _token.Id, Folder, 1, (Application.Current as FenbeTec.App).App_SettingFileSort, 1);

            this._pagetitle.NowFolderID = Folder;
        }

        /// <summary>
        /// On a transport error only a message is shown, and the list and parent id keep their
        /// previous values.
        /// </summary>
        void ir_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                this.ApplicationBar.IsVisible = true;
                return;
            }
            XDocument doc = XDocument.Parse(e.Result);
            XElement root = doc.Root;
            // Status "0" is the success case. Any other value is mapped to a message by
            // ErrorCode.WebRelayError.
            if (root.Element("status").Value == "0")
            {
                // Descendants() walks the whole document, so folder and file elements at any depth
                // are collected, not only direct children of the root.
                var entry = from c in doc.Descendants()
                            where c.Name == "folder" || c.Name == "file"
                            select c;
                if (entry.Count() != 0)
                {
                    BackUpList.ItemsSource = getfolder.LoadData(entry);
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                    _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                }
                else
                {
                    // An empty folder still needs a visible row, so one placeholder item carrying
                    // only a localized message replaces the list. The parent id is still read so
                    // Back keeps working.
                    List<SpaceListItem> JustMessage = new List<SpaceListItem>();
                    JustMessage.Add(new SpaceListItem { FolderName = LocalizedStrings.getString("fool_proof_folder_empty") });
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                    _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                    BackUpList.ItemsSource = JustMessage;
                }
            }
            else
            {
                MessageBox.Show(_error.WebRelayError(root.Element("status").Value));
            }
            // Reached after both success and a server-status failure. It closes the progress popup
            // and shows the application bar, which the constructor hides until the first reply.
            _Progress.HideProgress();

            if (!this.ApplicationBar.IsVisible)
            {
                this.ApplicationBar.IsVisible = true;
            }
        }


        /// <summary>
        /// An open context menu absorbs the first press: the menu is closed and navigation is
        /// cancelled.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            #region 中斷返回鍵
            //若有開啟彈跳視窗則先關閉彈跳視窗
            if (_menu.IsOpen)
            {
                _menu.IsOpen = false;
                e.Cancel = true;
                return;
            }
            //判斷頁面返回是由title bar返回或是點擊動作返回
            _pagetitle.GetNowTitle(_pagetitle.ParentTitle, PageTitleNavigation.PAGEEVENT.POP);
           

            // Progress is shown before the decision because the parent branch starts a request.
            // The home branch hides it again at once.
            _Progress.ShowProgress("", 0, 0);

            // Example: inside a subfolder whose reply gave parent id 57, Back opens 57 and cancels
            // the system navigation. Once a reply reports a parent of "0" or empty, Back navigates
            // to Home instead.
            if (_pagetitle.ParentFolderID != "" && _pagetitle.ParentFolderID != "0")
            {
                this.OpenFolder(_pagetitle.ParentFolderID);
                e.Cancel = true;
                return;
            }
            else
            {
                _Progress.HideProgress();
                _Url = "/Views/Home.xaml";
               
                // Cleared so that a later visit to this page does not reopen the folder left
                // behind.
                if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                {
                    PhoneApplicationService.Current.State.Remove("NowFolderRoot");
                }
                
                this.NavigationService.Navigate(new Uri(_Url, UriKind.Relative));

            }
            #endregion
        }


        // 背景動作初始化
        private void Init()
        {
            // Initialize UcProgressBar
            _Progress = new UcProgressBar();

            // Initialize BackgroundWorker
            _BackWorker = new System.ComponentModel.BackgroundWorker();
            // The worker supports progress reports and cancellation, and its three handlers are
            // wired here. Init itself also creates the progress control.
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(gBackWorker_ProgressChanged);
            _BackWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);

        }
        private void gBackWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Change progress value
            Dispatcher.BeginInvoke(() =>
            {
                // This runs inside Dispatcher.BeginInvoke so the progress bar is updated on the UI
                // thread.
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }
        private void gBackWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Hide progress UI
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }
        private void gBackWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                // When not indeterminate, the body adds 10 on top of the loop's own increment.
                // Reports therefore run 10, 21, 32 and so on, one per second; otherwise the worker
                // just waits one second. Cancellation is checked only once, before any waiting
                // starts.
                if (!gIsIndeterminate)
                {
                    // Getting found file
                    for (int i = 0; i < 100; i++)
                    {
                        i += 10;
                        _BackWorker.ReportProgress(i);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    // Getting found file
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }




        #region longpress and use ContextMenu
        //長按顯示Menu
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The menu's DataContext is the bound list item. Its container is looked up, and that
            // row's data becomes the current entry.
            ListBoxItem item = BackUpList.ItemContainerGenerator.ContainerFromItem((sender as ContextMenu).DataContext) as ListBoxItem;
            _menu = (ContextMenu)sender;
            _menu.IsOpen = true;
            mysyncitem = item.DataContext as SpaceListItem;
            MenuItem mi = _menu.Items[0] as MenuItem;
            _menu.IsOpen = true;

            // The first menu item toggles. For a starred entry it is relabelled as remove-star and
            // runs MenuRemoveStar_click. Otherwise its header is left as it is and it runs
            // MenuAddStar_click. Removing a handler before adding it keeps that handler from
            // stacking up over repeated openings.
            if (mysyncitem.MarkID == "1")
            {
                if (mi != null)
                {
                    mi.Click -= MenuRemoveStar_click;
                }
                mi.Header = LocalizedStrings.getString("long_click_remove_star");
                mi.Click += new RoutedEventHandler(MenuRemoveStar_click);
            }
            else
            {
                if (mi != null)
                {
                    mi.Click -= MenuAddStar_click;
                }
                mi.Click += new RoutedEventHandler(MenuAddStar_click);
            }
        }

        //當使用者使用非ContextMenu內的功能將其關閉
        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            _menu.IsOpen = false;
        }

        //contextmenu的新增標記功能
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            // Passes the entry's IsFolder flag and the mark value "1". The remove handler sends an
            // empty mark instead, which matches how LoadData reads markid.
            _Progress.ShowProgress("", 150, 5);
            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "1");
            }
            else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "1");
            }
            // Attached per request and detached in Menu_ApiCompleted, so after removal replies to
            // other requests on the shared instance no longer reach it.
            _inforelay.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }
        //contextmenu的取消標記功能
        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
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

        //新增標記與移除標記時api the complete function
        private void Menu_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                // A new delegate over the same method and target compares equal, so this -=
                // removes the one attached in the click handler.
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
                return;
            }
            XDocument doc = XDocument.Parse(e.Result);
            XElement root = doc.Root;
            if (root.Element("status").Value == "0")
            {
                // On success the current folder is reloaded so the star icons reflect the new
                // mark. The popup is hidden just below while that browse is still pending, and
                // ir_ApiCompleted hides it again when the browse replies.
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }


        //contextmenu的分享功能，會輸出電子郵件
        protected void MenuShare_click(object sender, RoutedEventArgs e)
        {
            // Sends the same share-code request as MenuGetShareCode_click; only the completion
            // handler differs. This one passes the returned uri and the user id to ShareEmail.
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
        //contextmenu的分享功能的complete function
        private void Menu_ShareCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
                return;
            }
            XDocument doc = XDocument.Parse(e.Result);
            XElement root = doc.Root;
            if (root.Element("status").Value == "0")
            {
                _comm.ShareEmail(_token.Id, root.Element("uri").Value);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }
        //contextmenu的取得分享代碼，會彈出訊息視窗
        protected void MenuGetShareCode_click(object sender, RoutedEventArgs e)
        {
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
        //contextmenu的取得分享代碼，會彈出訊息視窗的complete function
        private void Menu_SharecodeCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
                return;
            }
            XDocument doc = XDocument.Parse(e.Result);
            XElement root = doc.Root;
            if (root.Element("status").Value == "0")
            {
                // The returned sharecode is inserted into the localized format string and shown in
                // a message box.
                MessageBox.Show(String.Format(LocalizedStrings.getString("boxmsg_get_share_code"), root.Element("sharecode").Value));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }
        #endregion

        #region none-interface-event
        //重新整理
        protected void appbntrefresh_click(object sender, EventArgs e)
        {
            // Reloads whichever folder NowFolderID currently holds.
            _Progress.ShowProgress("", 150, 5);
            this.OpenFolder(_pagetitle.NowFolderID);
        }
        //搜尋功能
        protected void appbntresearch_click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }
        //設定畫面
        protected void appbntsetting_click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
        }
        #endregion

        // datalist的觸發事件，可以觸發選單內檔案，以不同的檔案內容來進行下一步。
        private void BackUpList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex back to -1 at the end of this handler raises the event again,
            // and this guard ends that second pass.
            if (BackUpList.SelectedIndex == -1)
            {
                return;
            }
            SpaceListItem currentitem = e.AddedItems[0] as SpaceListItem;
            // Type matching uses ToUpper, so it ignores case. A folder pushes its name onto the
            // title stack before its listing is requested.
            if ((currentitem.TypeStr.ToUpper()).Equals("FOLDER"))
            {
                _pagetitle.GetNowTitle(currentitem.FolderName, PageTitleNavigation.PAGEEVENT.PUSH);
                _Progress.ShowProgress("", 30, 5);
                this.OpenFolder(currentitem.FolderID);

            }
            else if (musictype.Contains(currentitem.TypeStr.ToUpper()))
            {
                // Media and document entries open a direct-download address built from the web
                // relay host, the token string and the entry id.
                string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + currentitem.FolderID + "&pv=1";
                MediaPlayerLauncher media = new MediaPlayerLauncher();
                media.Media = new Uri(url, UriKind.Absolute);
                media.Location = MediaLocationType.Data;
                media.Controls = MediaPlaybackControls.All;
                media.Show();
                //判斷是不是圖片
            }
            else if (imagetype.Contains(currentitem.TypeStr.ToUpper()))
            {

                this.NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
            }
            //判斷是不是影片檔案
            else if (vediotype.Contains(currentitem.TypeStr.ToUpper()))
            {
                string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + currentitem.FolderID + "&pv=1";
                MediaPlayerLauncher media = new MediaPlayerLauncher();
                media.Media = new Uri(url, UriKind.Absolute);
                media.Location = MediaLocationType.Data;
                media.Controls = MediaPlaybackControls.All;
                media.Show();
            }
            else if (filetype.Contains(currentitem.TypeStr.ToUpper()))
            {
                string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + currentitem.FolderID + "&pv=1";
                WebBrowserTask webbrowser = new WebBrowserTask();
                webbrowser.Uri = new Uri(url, UriKind.Absolute);
                webbrowser.Show();
            }
            else
            {
                MessageBox.Show(LocalizedStrings.getString("Msg_file_type_not_support"));
            }
            // Dictionary Add throws on an existing key, so each key is removed before it is
            // re-added. NowFolderRoot lets MainPage_Loaded reopen this folder on return, and
            // FolderID records the tapped entry's id in application state.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
            }
            PhoneApplicationService.Current.State.Add("NowFolderRoot", _pagetitle.NowFolderID);

            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                PhoneApplicationService.Current.State.Remove("FolderID");
            }
            PhoneApplicationService.Current.State.Add("FolderID", currentitem.FolderID);
            BackUpList.SelectedIndex = -1;
        }

        private void BackUpList_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Stores the horizontal start point of a touch on the list in listselectpoint.
            listselectpoint = e.ManipulationOrigin.X;
        }
    }
}
