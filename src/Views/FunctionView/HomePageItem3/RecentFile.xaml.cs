/*
 * Code-behind for a phone page that lists recently changed files from a remote storage service and
 * lets the user open, star, share, rename or delete them. The constructor sends the first
 * recent-changes request, and `ir_ApiCompleted` groups the XML reply into the list. Every action
 * uses the same pattern: show the progress bar, call a method on the shared `_inforelay` client,
 * and subscribe a completion handler to its single `ApiCompleted` event. That handler then reads
 * the reply's `status` element, usually reloads the list through `OpenFolder`, hides the progress
 * bar and unsubscribes itself. The item an action works on is the one `ListBoxItem_MouseEnter`
 * last stored in `_recentitem`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FenbeTec.Model;
using Microsoft.Phone.Notification;
using Coding4Fun.Phone.Controls;
using System.IO.IsolatedStorage;
using Path = System.IO.Path;
using System.Windows.Navigation;
using System.ComponentModel;
using Microsoft.Phone.Tasks;
using System.IO;
using System.Threading;
using Microsoft.Phone.Info;

// InfoRelay API
using Com.Webstorage.Api;
using Com.Webstorage.Api.Http;

// To linq xml
using System.Xml.Linq;
using AudioPlaybackAgent;
using Microsoft.Xna.Framework.Media;
using FenbeTec.ViewModels;
using AWS.Lib;
namespace FenbeTec.Views.FunctionView.HomePageItem3 {
    public partial class RecentFile : PhoneApplicationPage {
        // Progress bar
        private UcProgressBar _Progress;

        // Background worker
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// Chooses the branch in `gBackWorker_DoWork`: false gives stepped progress reports, true
        /// gives a single one-second wait.
        /// </summary>
        private bool gIsIndeterminate;

        // InfoRelay API
        private InfoRelay _inforelay;
        /// <summary>
        /// Holds the context menu most recently opened; `ContextMenu_Opened` replaces it with the
        /// sender and `contexmenu_Closed` resets its `IsOpen` flag.
        /// </summary>
        ContextMenu menu;
        ITransition transition;
        /// <summary>
        /// Navigation target shared by `Search_Click`, `Setting_Click` and `HandleCompleted`; the
        /// last one navigates to whatever the earlier two stored.
        /// </summary>
        private string _Url = "";
        //存放當前目錄的FolderID
        private string _NowFolderRoot = "";
        //儲存Parent的FolderID
        private string _ParentFolder = "";
        /// <summary>
        /// Turns the XML entries of a reply into grouped `RecentItem`s in `ir_ApiCompleted`.
        /// </summary>
        private RecentFileViewModel _recentfile = new RecentFileViewModel();
        private FenbeTec.Model.Token _token = new FenbeTec.Model.Token();
        /// <summary>
        /// The item that menu actions work on; `ListBoxItem_MouseEnter` overwrites it with the data
        /// context of the touched row.
        /// </summary>
        private RecentItem _recentitem = new RecentItem();
        private CommonFactory _comm = new CommonFactory();
        private Verification _verification = new Verification();
        private ErrorCode _error = new ErrorCode();
        int _listEmpt = 0;

        /// <summary>
        /// The four extension lists are matched against the upper-cased `TypeStr` in
        /// `RecentFileList_SelectionChanged`; because the music list is checked first, a "WMV" item
        /// takes the music branch even though the video list also contains it.
        /// </summary>
        List<string> musictype = new List<string>() { "MP3", "WMV" };
        List<string> vediotype = new List<string>() { "WMV", "AVI", "MP4", "WAV" };
        List<string> filetype = new List<string>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" };
        List<string> imagetype = new List<string>() { "JPG", "PNG", "JPEG" };
        /// <summary>
        /// Extension split off in `MenuRename_click` and appended again in `PopRenameCompleted`, so
        /// the prompt only edits the base name.
        /// </summary>
        string renameext = "";
        /// <summary>
        /// File name of the first item in the first group of the last successful load; it is empty
        /// until then and is used as the tile back text in `Pin_Click`.
        /// </summary>
        private string _FirstCountStr = "";
        /// <summary>
        /// X coordinate where the last touch manipulation on the list began, set by
        /// `RecentFileList_ManipulationStarted`.
        /// </summary>
        double listselectpoint = 0;

        /// <summary>
        /// Initializer Ucprogress and CancelWorker
        /// </summary>
        private void Init()
        {
            // The progress bar must exist before the constructor calls `ShowProgress`, so `Init`
            // has to run first.
            _Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker();

            // Support progress report
            _BackWorker.WorkerReportsProgress = true;
            // Cancellation is only checked once, at the start of `gBackWorker_DoWork`; a cancel
            // request during the loop does not stop it.
            _BackWorker.WorkerSupportsCancellation = true;

            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);
        }
        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The update is queued on the page dispatcher, so the progress control is changed on
            // the UI thread.
            Dispatcher.BeginInvoke(() =>
                {
                    _Progress.ProgressValue = e.ProgressPercentage;
                });
        }

        private void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
                {
                    // Hides the bar once the worker finishes, whichever branch of `DoWork` ran.
                    _Progress.HideProgress();
                });
        }

        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                // Simulate
                if (!gIsIndeterminate)
                {
                    // The loop adds 10 and the loop step adds 1, so the reported values are 10,
                    // 21, 32 … 98 and finally 109, about one second apart.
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

        /// <summary>
        /// The application bar is hidden while the first request is loading and shown again in
        /// `ir_ApiCompleted` on both success and error.
        /// </summary>
        public RecentFile() {
            InitializeComponent();

            Init();
            // Sets the text value of the ApplicationBarIconButton.
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Res.LocalizedStrings.getString("app_bar_search_btn");  
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = Res.LocalizedStrings.getString("app_bar_refresh_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).Text = Res.LocalizedStrings.getString("app_bar_setting_btn");
          
            ApplicationBar.IsVisible = false; //增加了載入中的狀態則設為false
            _Progress.ShowProgress("", 30, 5);
            _token = (Application.Current as App).App_Token;
            // All requests on this page go through this one client, built from the host stored in
            // the application token.
            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            // The subscription must be in place before the first reply is handled;
            // `ir_ApiCompleted` removes it again when it runs.
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _inforelay.GetLatestChangeFiles(_token.TokenString, _token.Id, "20", "0,-3,-5", "1");
            menu = new ContextMenu();
            menu.IsOpen = false;
        }

        /// <summary>
        /// Only hides an indeterminate progress bar; the back navigation itself is not cancelled.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancel progress
            if (_Progress.IsIndeterminate)
            {
                _Progress.HideProgress();
            }
        }


        #region 載入檔案的function
        /// <summary>
        /// 載入檔案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            
            // A transport error shows a server message, restores the app bar and progress state,
            // and unsubscribes before anything tries to parse `e.Result`.
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            // A `status` value of "0" marks success; any other value is passed to
            // `ErrorCode.InfoRelayError` to get the text shown to the user.
            if (xroot.Element("status").Value == "0")
            {
                //先找詳細檔案
                var detailfile = from c in xdoc.Descendants()
                                 where c.Name != "attribute"
                        where c.Name == "entry"
                        select c;
                // The loop reads only the first group: `i` becomes 1 on the first pass and the
                // loop breaks, so `_FirstCountStr` gets the name of that group's first item.
                int i = 0;
                var grouplist = _recentfile.LoadData(detailfile);
                foreach (Group<RecentItem> group in grouplist)
                {
                    i++;
                    List<RecentItem> stylegroup = group.Items as List<RecentItem>;
                    RecentItem styleRecord = stylegroup[0];
                    _FirstCountStr  = styleRecord.FileName;
                    if (i == 1) { break; }
                }
                // The list is bound to the ordered groups, replacing any earlier contents on every
                // reload.
                RecentFileList.ItemsSource = _comm.OrderByList(grouplist);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _Progress.HideProgress();
            if (ApplicationBar.IsVisible == false)
            {
                ApplicationBar.IsVisible = true;
            }
            // Removing through a new delegate works because delegates with the same target and
            // method compare equal, so the subscription added in the constructor or in
            // `OpenFolder` is dropped.
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
        }

       

        /// <summary>
        /// Completion handler in the same form as the others: on status "0" it reloads the list
        /// through `OpenFolder`, then unsubscribes itself and hides progress.
        /// </summary>
        private void NewFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(NewFileFolder_ApiCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            if (xroot.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(NewFileFolder_ApiCompleted);
            _Progress.HideProgress();

        }
        #endregion

        #region menu
        /// <summary>
        /// Menu add star file item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            // Mark value "1" sets the star; `MenuRemoveStar_click` sends an empty value to clear
            // it.
            _Progress.ShowProgress("", 120, 5); ;
            _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, _recentitem.FileID, "1");
            // The handler is attached per request and removed in `Menu_ApiCompleted`, so repeated
            // menu use does not add duplicates.
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }
        /// <summary>
        /// Menu remove file item star
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e) {
            _Progress.ShowProgress("", 150, 5);
            _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, _recentitem.FileID, "");
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }

        /// <summary>
        /// Response menu event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Menu_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            // On success the list is reloaded so the item's new star state is shown; `OpenFolder`
            // subscribes `ir_ApiCompleted`, which handles that second reply.
            if (xroot.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_ApiCompleted);
        }

        /// <summary>
        /// Menu file item share
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuShare_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);

            // Same share-code request as `MenuGetShareCode_click`, but its reply goes to
            // `Menu_ShareCompleted`, which passes on the returned `uri` instead of displaying the
            // code.
            _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, _recentitem.FileID, "0");
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        private void Menu_ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            if (xroot.Element("status").Value == "0")
            {
                // Hands the user ID and the returned link to the shared helper for email sharing.
                _comm.ShareEmail(_token.Id, xroot.Element("uri").Value);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_ShareCompleted);
        }

        /// <summary>
        /// Activiety menu item
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // The first menu item is reused for both star actions, and its header and handler are
            // switched here according to the star state of `_recentitem`.
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            MenuItem mi = menu.Items[0] as MenuItem;
            // MarkID "1" means the item is already starred, so the item offers removal; anything
            // else offers adding.
            if (_recentitem.MarkID == "1")
            {
                if (mi != null)
                {
                    // Both handlers are removed before one is added, so each opening leaves
                    // exactly one click handler on the item however often the menu is opened.
                    mi.Click -= new RoutedEventHandler(MenuRemoveStar_click);
                    mi.Click -= new RoutedEventHandler(MenuAddStar_click);
                }
                mi.Header = Res.LocalizedStrings.getString("long_click_remove_star");
                mi.Click += new RoutedEventHandler(MenuRemoveStar_click); 
            }
            else {
                if (mi != null)
                {
                    mi.Click -= new RoutedEventHandler(MenuAddStar_click);
                    mi.Click -= new RoutedEventHandler(MenuRemoveStar_click);
                }
                mi.Header = Res.LocalizedStrings.getString("long_click_add_star");
                mi.Click += new RoutedEventHandler(MenuAddStar_click);
            }
        }

        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = false;
        }

        /// <summary>
        /// Menu item Rename
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuRename_click(object sender, RoutedEventArgs e)
        {
            // `SplitReName` returns the base name at index 0 and the extension at index 1; only
            // the base name is put in the prompt.
            string[] filename = _comm.SplitReName(_recentitem.FileName);
            InputPrompt prompt = new InputPrompt
            {
                Message = Res.LocalizedStrings.getString("box_msg_rename_folder"),
                Value = filename[0],
                IsCancelVisible = true
            };
            prompt.Completed += PopRenameCompleted;
            prompt.Show();
            // Stored for `PopRenameCompleted`; if the split gave "report" and ".docx", entering
            // "summary" sends "summary.docx".
            renameext =filename[1];
        }
        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // A null result is treated as a cancelled prompt and ends without a message.
            if (e.Result == null)
            {
                return;
            }
            string renamestr = e.Result;
            if (renamestr != "")
            {
                // Names that `IsSpac` rejects produce a keyword message and no request; an empty
                // name gets its own message below.
                if (!_verification.IsSpac(renamestr))
                {
                    _Progress.ShowProgress("", 150, 5);
                    _inforelay.FileRename(_token.TokenString, _token.Id, _recentitem.FileID, renamestr + renameext);
                    _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                }
                else
                {
                    MessageBox.Show(Res.LocalizedStrings.getString("please_enter_correct_keyword"));
                    return;
                }
            }
            else {
                MessageBox.Show(Res.LocalizedStrings.getString("box_msg_error_file_name_empty"));
                return;
            }
        }

        private void RenameFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            // On success the list is reloaded so the new name appears.
            if (xroot.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
            _Progress.HideProgress();

        }



        /// <summary>
        /// Menu item Delete
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuDelete_click(object sender, RoutedEventArgs e)
        {

            // The confirmation text is the localized delete label plus the item name placed into
            // the confirm template; only OK goes on to the request.
            MessageBoxResult result =
                    MessageBox.Show(Res.LocalizedStrings.getString("long_click_delete") + "\n" + String.Format(Res.LocalizedStrings.getString("dialog_delete_confirm"), _recentitem.FileName),
                    "BRIVERIA WebStorage",
                    MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                _Progress.ShowProgress("", 150, 5);
                // The file ID of the selected item is passed to `FolderRemove`.
                _inforelay.FolderRemove(_token.TokenString, _token.Id, _recentitem.FileID);
                _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
            }
        }

        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            // A successful delete reloads the list so the removed item disappears.
            if (xroot.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
        }

        /// <summary>
        /// Menu item share code
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void MenuGetShareCode_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
           
            // Same request as `MenuShare_click`; only the completion handler differs.
            _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, _recentitem.FileID, "0");
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }

        private void Menu_SharecodeCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
                return;
            }
            XDocument xdoc = XDocument.Parse(e.Result);
            XElement xroot = xdoc.Root;
            if (xroot.Element("status").Value == "0")
            {
                // Places the returned `sharecode` element into the localized message template and
                // shows it.
                MessageBox.Show(String.Format(Res.LocalizedStrings.getString("boxmsg_get_share_code"), 
                    xroot.Element("sharecode").Value));
            }
            else {
                MessageBox.Show(_error.InfoRelayError(xroot.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_SharecodeCompleted);
        }
        #endregion

       

        /// <summary>
        /// //故意要入浮動視窗的點擊事件，用來做binding的值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Stores the row's data item so that the context menu actions that follow work on the
            // row the user touched.
            ListBoxItem listboxitem = sender as ListBoxItem;
            _recentitem = listboxitem.DataContext as RecentItem;
        }

        #region 打開檔案
        private void OpenFolder(string Folder)
        {
            // Removing before adding keeps exactly one `ir_ApiCompleted` subscription, even when
            // this runs while an earlier one is still attached; removing a delegate that is not
            // subscribed has no effect.
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            // The request takes the same arguments as in the constructor and does not use
            // `Folder`; the argument is only kept in `_NowFolderRoot`, which selection later saves
            // to application state.
            _inforelay.GetLatestChangeFiles(_token.TokenString, _token.Id, "20", "0,-3,-5", "1");
            _NowFolderRoot = Folder;
        }
        #endregion

        #region 新增捷徑至桌面
        private void Pin_Click(object sender, EventArgs e)
        {
           

            // Looks for a secondary tile that already points to this page; `First()` returns the
            // application's primary tile.
            var tile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.ToString().Equals("/Views/FunctionView/HomePageItem3/RecentFile.xaml"));
            var firsttile = ShellTile.ActiveTiles.First();
            // With no such tile, the primary tile is updated and a new tile is created with the
            // same data; otherwise only the existing tile is updated, using its own title and a
            // background image from isolated storage.
            if (tile == null)
            {
                if (firsttile != null)
                {

                    var tileData = new StandardTileData
                    {
                        Title = "BRIVERIA WebStorage",
                        BackTitle = Res.LocalizedStrings.getString("Attr_recent_changes"),
                        BackBackgroundImage = null,
                        BackContent = _FirstCountStr,
                    };
                    firsttile.Update(tileData);
                    ShellTile.Create(
                    new Uri("/Views/FunctionView/HomePageItem3/RecentFile.xaml", UriKind.Relative),
                    tileData);
                }
                  
            }
            else {
                var tileData = new StandardTileData
                {
                    Title = "First Expenses",
                    BackgroundImage = new Uri("isostore:/Shared/ShellContent/Title.jpg", UriKind.Absolute),
                    BackBackgroundImage = null,
                    BackContent = _FirstCountStr,
                };
                tile.Update(tileData);
            }
        }
        #endregion

        #region 爬蟲用功能
        /// <summary>
        /// Reloads the recent list with the same request as the constructor, showing progress until
        /// `ir_ApiCompleted` hides it.
        /// </summary>
        private void Refresh_Click(object sender, EventArgs e)
        {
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
        private void HandleCompleted(object sender, EventArgs e)
        {
            // Navigates to the last target stored in `_Url` by `Search_Click` or `Setting_Click`.
            NavigationService.Navigate(new Uri(_Url, UriKind.Relative));
        }
        #endregion

        private void RecentFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Selection events with no added item, such as a cleared selection, are ignored.
            if (e.AddedItems.Count == 0) { return; }
            var longlistselectoritem = e.AddedItems[0] as Microsoft.Phone.Controls.LongListSelector.LongListSelectorItem;
            var item = longlistselectoritem.Item as RecentItem;
            // Type matching is case-insensitive because `TypeStr` is upper-cased before each
            // comparison; folders reload the list with the folder name passed as `Folder`.
            if (item.TypeStr.ToUpper().Equals("FOLDER"))
            {
                 _Progress.ShowProgress("Loading", 30, 5);
                OpenFolder(item.FileName);
            }
            else if (musictype.Contains(item.TypeStr.ToUpper()))
            {

                // Media is streamed from a direct-download address built from the web relay host,
                // the session token and the file ID, and is played in the system media player.
                Uri mediaUri = new Uri("https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + item.FileID + "&pv=1", UriKind.Absolute);

                        var mediaPlayerLauncher = new MediaPlayerLauncher();
                        mediaPlayerLauncher.Media = mediaUri;
                        mediaPlayerLauncher.Location = MediaLocationType.Data;
                        mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
                        mediaPlayerLauncher.Show();
               
            }
            else if (imagetype.Contains(item.TypeStr.ToUpper()))
            {

                // The photo page gets no parameters in the URI; the file ID is written to
                // application state under "FolderID" at the end of this handler.
                NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
                        
            }
            else if (vediotype.Contains(item.TypeStr.ToUpper()))
            {
               
         Uri mediaUri = new Uri("https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + item.FileID + "&pv=1", UriKind.Absolute);
                        var mediaPlayerLauncher = new MediaPlayerLauncher();
                        mediaPlayerLauncher.Media = mediaUri;
                        mediaPlayerLauncher.Location = MediaLocationType.Data;
                        mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
                        mediaPlayerLauncher.Show();
            

            }
            else if (filetype.Contains(item.TypeStr.ToUpper()))
            {
                // Documents open in the phone browser at the same direct-download address used for
                // media.
                Uri fileUri = new Uri("https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + item.FileID + "&pv=1", UriKind.Absolute);
                      WebBrowserTask webBrowserTask = new WebBrowserTask();
                      webBrowserTask.Uri = fileUri;
                      webBrowserTask.Show();

            }
            else
            {
               // Unsupported types only show a message, but the state entries below are still
               // written for them.
               MessageBox.Show(Res.LocalizedStrings.getString("Msg_file_type_not_support"));
            }
            // The existing key is removed first because `Dictionary.Add` throws when the key is
            // already present.
            if (PhoneApplicationService.Current.State.ContainsKey("FolderID")) {
                PhoneApplicationService.Current.State.Remove("FolderID");
            }
            PhoneApplicationService.Current.State.Add("FolderID", item.FileID);

          

            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
            }
            // Saves the current root next to the selected file ID so that another page can read
            // both.
            PhoneApplicationService.Current.State.Add("NowFolderRoot", _NowFolderRoot);
        }

        private void RecentFileList_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            // Keeps the horizontal start point of the touch on the list.
            listselectpoint = e.ManipulationOrigin.X;
        }
    }
}
