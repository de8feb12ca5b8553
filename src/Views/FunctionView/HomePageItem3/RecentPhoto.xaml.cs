/*
 * Shows the user's recent photos: on construction the page asks the search server for up to 20
 * image entries and binds the returned "entry" elements to myList, while a BackgroundWorker moves
 * a progress bar in timed steps. Tapping an item stores its identifiers in PhoneApplicationService
 * state and opens PhotoViewer. A long press opens a context menu whose target item is kept in
 * mysyncitem and then used by the rename and star actions. Each request hooks its completion
 * handler to the client's ApiCompleted event, and the handler unhooks itself when it finishes. A
 * successful rename or star change reruns the same image query so the list is rebuilt from the
 * server.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Com.Webstorage.Api;
using System.Xml.Linq;
using FenbeTec.Model;
using FenbeTec.Res;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Threading;
using Coding4Fun.Phone.Controls;
using Coding4Fun.Phone.Controls.Binding;
using Com.Webstorage.Api.Entity;
using System.IO;
using System.Windows.Interop;
using Com.Webstorage.Api.Http.Response;

namespace FenbeTec.Views.FunctionView.HomePageItem3
{
    public partial class RecentPhoto : PhoneApplicationPage
    {
        #region Variable Definition
        private string _Url = "";
        string _NowFolderRoot = "";
        string _ParentFolder = "";
        private const string TP_DOCS = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        /// <summary>
        /// Passed as the final argument of every sqlQuery call on this page to limit results to
        /// image files.
        /// </summary>
        private const string TP_IMAGE = " jpg gif png jpeg bmp";
        private const string TP_VIDEO = " avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";
        private const string TP_MUSIC = "mp3 aac";
        UcProgressBarFull _Progress;
        CommonFactory _comm = new CommonFactory();
        Token _token = new Token();
        /// <summary>
        /// Turns the XML "entry" elements from a search reply into the item collection bound to
        /// myList.
        /// </summary>
        RecentPhotoViewModel getfolder = new RecentPhotoViewModel();
        BackgroundWorker _BackWorker;
        bool gIsIndeterminate;
        InfoRelay _inforelay;
        SearchServer _SearchServer;
        Verification _verification = new Verification();
        ErrorCode _error = new ErrorCode();
        /// <summary>
        /// Item under the most recently opened context menu; the rename and star handlers read its
        /// FolderID, FolderName and MarkID, so ContextMenu_Opened must set it first.
        /// </summary>
        SpaceListItem mysyncitem;
        List<string> musictype = new List<string>();
        List<string> vediotype = new List<string>();
        List<string> filetype = new List<string>();
        List<string> imagetype = new List<string>();
        ContextMenu _menu;
        ITransition transition;
        MessagePrompt messagePrompt;
        ContextMenu menu = new ContextMenu();
        /// <summary>
        /// ContextMenu_Opened replaces this instance with the menu that raised the event, and
        /// contexmenu_Closed uses it to close that menu.
        /// </summary>
        double listselectpoint = 0;
        string _TileUri = "";
        #endregion

        public RecentPhoto()
        {
            InitializeComponent();
            // Must run before the progress calls below, because it creates _Progress and
            // _BackWorker.
            Init();
            musictype.Add("MP3");
            musictype.Add("WMV");
            vediotype.Add("WMV");
            vediotype.Add("AVI");
            vediotype.Add("MP4");
            vediotype.Add("WAV");
            filetype.Add("DOC");
            filetype.Add("DOCX");
            filetype.Add("TXT");
            filetype.Add("PPT");
            filetype.Add("PPTX");
            filetype.Add("PDF");
            filetype.Add("XLSX");
            filetype.Add("XLS");
            filetype.Add("XML");
            imagetype.Add("JPG");
            imagetype.Add("PNG");
            imagetype.Add("JPEG");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = LocalizedStrings.getString("app_bar_setting_btn");
            this.ApplicationBar.IsVisible = false;
            // The progress bar is shown before the query starts; gBackWorker_RunWorkerCompleted
            // hides it when the timed loop ends, and the error paths hide it earlier.
            _Progress.ShowProgress("", 30, 5);
            // The IsBusy check keeps RunWorkerAsync from being started while a run is already in
            // progress.
            if (!_BackWorker.IsBusy)
            {
                _BackWorker.RunWorkerAsync();
            }
            // The token comes from the App object, and the two server hosts are built from it with
            // an https prefix.
            _token = (Application.Current as App).App_Token;
            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            _SearchServer = new SearchServer("https://" + _token.Searchserver);
            _SearchServer.ApiCompleted += ir_ApiCompleted;
            // First page of results: the "20" and "0" arguments are passed unchanged to the search
            // server, and the same call is repeated after each successful rename or star change.
            _SearchServer.sqlQuery(_token.TokenString, _token.Id, "", "20", "0", Com.Webstorage.Api.Entity.FullTextSqlQueryRequest.KIND.POINT, TP_IMAGE);
        }

        /// <summary>
        /// Handles every image-query reply. On a transport error it shows the server message, makes
        /// the app bar visible, hides the progress bar and detaches itself.
        /// </summary>
        private void ir_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                    this.ApplicationBar.IsVisible = true;
                    _Progress.HideProgress();
                    _SearchServer.ApiCompleted -= ir_ApiCompleted;
                    return;
                }
                // The reply is XML whose root holds a "status" element; "0" means success, and any
                // other value is turned into a message by ErrorCode.InfoRelayError.
                XDocument xml = XDocument.Parse(e.Result);
                var root = xml.Root;
                if (root.Element("status").Value == "0")
                {
                    // All descendants named "entry" are collected, so entries at any depth are
                    // included; if none are found the current ItemsSource stays as it is.
                    var items = xml.Descendants().Where(c => c.Name == "entry");
                    if (items.Count() != 0)
                    {
                        getfolder.LoadData(items);
                        // The binding goes through the Dispatcher so that the list is set on the
                        // UI thread.
                        Dispatcher.BeginInvoke(() =>
                        {
                            this.myList.ItemsSource = getfolder.LoadData(items);
                        });
                    }

                }
                else
                {
                    MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
                    _Progress.HideProgress();
                }
                // The app bar hidden in the constructor is shown again whatever the status, so
                // search and settings stay reachable.
                if (!this.ApplicationBar.IsVisible)
                {

                    this.ApplicationBar.IsVisible = true;
                }
                // Detaching the handler keeps it from running twice when a later request uses this
                // client again.
                _SearchServer.ApiCompleted -= ir_ApiCompleted;
            }
            catch (NullReferenceException) { }
        }

        #region Initial
        void Init()
        {
            _Progress = new UcProgressBarFull();
            _BackWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _BackWorker.DoWork += gBackWorker_DoWork;
            _BackWorker.ProgressChanged += gBackWorker_ProgressChanged;
            _BackWorker.RunWorkerCompleted += gBackWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Runs the progress update on the UI thread, where _Progress can be changed.
        /// </summary>
        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(() => _Progress.ProgressValue = e.ProgressPercentage);
        }

        private void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() => _Progress.HideProgress());
        }

        /// <summary>
        /// Simulated progress, not tied to the download. With gIsIndeterminate false (its default),
        /// each pass adds 10 and the loop header adds 1, so the reported values are 10, 21, 32, …
        /// 98, 109, one every second, for about ten seconds. CancellationPending is checked on
        /// every pass, so cancelling stops the loop within one sleep.
        /// </summary>
        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    int gVal;
                    for (gVal = 0; gVal < 100 && !_BackWorker.CancellationPending; gVal++)
                    {
                        gVal = gVal + 10;
                        _BackWorker.ReportProgress(gVal);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    // In indeterminate mode the worker just waits one second and ends, and
                    // RunWorkerCompleted then hides the bar.
                    System.Threading.Thread.Sleep(1000);
                }

            }
        }
        #endregion
        #region extra
        /// <summary>
        /// Looks for a live tile bound to the expenses page. If there is none, it updates the first
        /// active tile and also creates a secondary tile for that page; otherwise it updates the
        /// tile it found. Both branches use _TileUri for the front and back images.
        /// </summary>
        protected void appbntpin_click(object sender, EventArgs e)
        {
            var tile = ShellTile.ActiveTiles.FirstOrDefault(t => t.NavigationUri.ToString().Equals("/ExpensesView/ExpensesNew.xaml"));
            var firsttile = ShellTile.ActiveTiles.First();
            if (tile == null)
            {
                if (firsttile != null)
                {
                    StandardTileData NewTileData = new StandardTileData
                    {
                        Title = "First" + " " + "Expenses",
                        BackgroundImage = new Uri(_TileUri, UriKind.RelativeOrAbsolute),
                        BackTitle = "MoneyRescue",
                        BackBackgroundImage = new Uri(_TileUri, UriKind.RelativeOrAbsolute)
                    };
                    firsttile.Update(NewTileData);
                    ShellTile.Create(new Uri("/ExpensesView/ExpensesNew.xaml", UriKind.Relative), NewTileData);
                }

            }
            else
            {
                StandardTileData NewTileData = new StandardTileData
                {
                    Title = "First" + " " + "Expenses",
                    BackgroundImage = new Uri(_TileUri, UriKind.RelativeOrAbsolute),
                    BackTitle = "MoneyRescue",
                    BackBackgroundImage = new Uri(_TileUri, UriKind.RelativeOrAbsolute)
                };
                tile.Update(NewTileData);
            }
        }

        protected void appbntsetting_click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative)); }

        protected void appbntsearch_click(object sender, EventArgs e)
        { this.NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative)); }
        #endregion
        /// <summary>
        /// Opens the chosen photo. Each state key is removed before it is added because dictionary
        /// Add throws on a key that already exists.
        /// </summary>
        private void myList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, AddedItems is empty and this index throws; the
                // catch below then skips the whole step without navigating.
                var MyItem = e.AddedItems[0] as SpaceListItem;
                if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
                    PhoneApplicationService.Current.State.Remove("FolderID");
                PhoneApplicationService.Current.State.Add("FolderID", MyItem.FolderID);

                if (PhoneApplicationService.Current.State.ContainsKey("UpPage"))
                    PhoneApplicationService.Current.State.Remove("UpPage");
                // Records this page under "UpPage" so the viewer knows which page sent it.
                PhoneApplicationService.Current.State.Add("UpPage", "RecentPhoto");

                if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                    PhoneApplicationService.Current.State.Remove("NowFolderRoot");
                PhoneApplicationService.Current.State.Add("NowFolderRoot", _NowFolderRoot);
                this.NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
            }
            catch (Exception  ) 
            { }
        }

        /// <summary>
        /// Opens a text prompt filled with the current name of the item chosen through the context
        /// menu; PopRenameCompleted receives the result.
        /// </summary>
        private void AppRename_Click(object sender, RoutedEventArgs e)
        {
            InputPrompt mssgbox = new InputPrompt
            {
                Message = LocalizedStrings.getString("box_msg_rename_folder"),
                Value = mysyncitem.FolderName,
                IsCancelVisible = true
            };
            mssgbox.Completed += PopRenameCompleted;
            mssgbox.Show();
        }

        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // A null result ends the handler without doing anything; an empty name and a name that
            // fails IsSpac each show their own message and send nothing.
            if (e.Result == null) return;
            var MyFileName = e.Result;
            if (MyFileName != "")
            {
                if (!_verification.IsSpac(MyFileName))
                {
                    // Sends the rename by FolderID; RenameFileFolder_ApiCompleted handles the
                    // reply and then detaches itself.
                    _inforelay.FileRename(_token.TokenString, _token.Id, mysyncitem.FolderID, MyFileName);
                    _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                }
                else
                    MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
            }
            else MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
        }

        /// <summary>
        /// Handles the rename reply. On success it builds a new SearchServer and reruns the image
        /// query so the list shows the new name. Both paths detach the handler and hide the
        /// progress bar.
        /// </summary>
        private void RenameFileFolder_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
                return;
            }
            XDocument xml = XDocument.Parse(e.Result);
            var root = xml.Root;
            if (root.Element("status").Value == "0")
            {
                _SearchServer = new SearchServer("https://" + _token.Searchserver);
                _SearchServer.ApiCompleted += ir_ApiCompleted;
                _SearchServer.sqlQuery(_token.TokenString, _token.Id, "", "20", "0", Com.Webstorage.Api.Entity.FullTextSqlQueryRequest.KIND.POINT, TP_IMAGE);
            }
            else
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
            _Progress.HideProgress();

        }

        /// <summary>
        /// Finds the item behind the menu through the list container for the menu's DataContext,
        /// stores it in mysyncitem, and sets the first menu entry to match the item's MarkID.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ListBoxItem myitem = this.myList.ItemContainerGenerator.ContainerFromItem
                   (((ContextMenu)sender).DataContext) as ListBoxItem;
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            this.mysyncitem = myitem.DataContext as SpaceListItem;

            MenuItem mi = menu.Items[0] as MenuItem;
            menu.IsOpen = true;
            // MarkID "1" means the item is starred, so the entry becomes "remove star"; any other
            // value gives "add star".
            if (mysyncitem.MarkID == "1")
            {
                if (mi != null)
                {
                    // Both click handlers are removed before one is attached, so opening the menu
                    // many times never leaves two handlers on the entry.
                    mi.Click -= MenuRemoveStar_click;
                    mi.Click -= MenuAddStar_click;
                }
                mi.Header = LocalizedStrings.getString("long_click_remove_star");
                mi.Click += MenuRemoveStar_click;
            }
            else
            {
                if (mi != null)
                {
                    mi.Click -= MenuAddStar_click;
                    mi.Click -= MenuRemoveStar_click;
                }
                mi.Header = LocalizedStrings.getString("long_click_add_star");
                mi.Click += MenuAddStar_click;
            }
        }

        /// <summary>
        /// Starts the progress bar and sends a mark value of "1" for the selected item;
        /// Menu_ApiCompleted handles the reply.
        /// </summary>
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)//有標記
        {
            _Progress.ShowProgress("", 50, 5);
            this._inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "1");
            this._inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);
        }

        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 50, 5);
            // Same request as MenuAddStar_click but with a different mark argument; this option
            // appears only when MarkID is "1".
            this._inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "");
            this._inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);
        }

        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        { menu.IsOpen = false; }

        /// <summary>
        /// Handles the star-change reply the same way as the rename reply: on status "0" it reruns
        /// the image query, otherwise it shows the mapped error, and then it hides the progress bar
        /// and detaches itself.
        /// </summary>
        private void Menu_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_ApiCompleted;
                return;
            }
            XDocument xml = XDocument.Parse(e.Result);
            var root = xml.Root;
            if (root.Element("status").Value == "0")
            {
                this._SearchServer = new SearchServer("https://" + _token.Searchserver);
                _SearchServer.ApiCompleted += ir_ApiCompleted;
                _SearchServer.sqlQuery(_token.TokenString, _token.Id, "", "20", "0", Com.Webstorage.Api.Entity.FullTextSqlQueryRequest.KIND.POINT, TP_IMAGE);
            }
            else
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            _Progress.HideProgress();

             _inforelay.ApiCompleted -= Menu_ApiCompleted;
        }

        #region 攔住Back事件
        /// <summary>
        /// Stops the timed progress loop and hides the bar. e.Cancel is not set, so the back
        /// navigation still goes ahead.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            _BackWorker.CancelAsync();//停止progress
            _Progress.HideProgress();
        }
        #endregion
    }
}
