/*
 * Shows the user's shared entries from a remote storage service and lets them browse into folders,
 * open files, and run per-item actions: star, rename, delete, share by email, get or remove a
 * share code. The constructor fetches the top-level shared list, and tapping a folder pushes its
 * title and browses into it. Each load creates a fresh InfoRelay and attaches a completion
 * handler, which parses the XML reply (status "0" means success), binds SharedList, hides the
 * progress overlay and detaches itself. Context-menu actions reuse the last InfoRelay and act on
 * mysyncitem, so ContextMenu_Opened must run before any menu click; on success they reload the
 * current view. The back key walks up the title stack and leaves for the home page once it is
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FenbeTec.Model;
using System.Xml.Linq;
using Com.Webstorage.Api.Http;
using Microsoft.Phone.Tasks;
using Com.Webstorage.Api;
using Coding4Fun.Phone.Controls;
using FenbeTec.Views.FunctionView.HomePageItem2;
using FenbeTec.Views.FunctionView.HomePageItem3;
using System.ComponentModel;
using System.Threading;

namespace FenbeTec.Views.FunctionView.HomePageItem4
{
    public partial class MyShares : PhoneApplicationPage
    {
        /// <summary>
        /// Overlay shown before each request and hidden by the completion handlers; it is created
        /// in Init, so Init must run before any ShowProgress call.
        /// </summary>
        UcProgressBar _Progress; 
        /// <summary>
        /// Worker that drives _Progress values from a background thread; wired up in Init with
        /// progress reporting and cancellation enabled.
        /// </summary>
        BackgroundWorker _BackWorker;
        /// <summary>
        /// Chooses the DoWork branch: when false, its default, progress is reported in steps; when
        /// true, the worker only waits one second.
        /// </summary>
        private bool gIsIndeterminate;

        /// <summary>
        /// Builds the overlay and the worker and hooks all three worker events; the constructor
        /// calls it before touching _Progress.
        /// </summary>
        void Init()
        {
            this._Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker();
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += gBackWorker_DoWork;
            _BackWorker.ProgressChanged += gBackWorker_ProgressChanged;
            _BackWorker.RunWorkerCompleted += gBackWorker_RunWorkerCompleted;
        }

        /// <summary>
        /// Raised with the value passed to ReportProgress; the assignment is posted through the
        /// Dispatcher so the overlay is changed on the UI thread.
        /// </summary>
        void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressBar is changing...
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }

        /// <summary>
        /// Hides the overlay once DoWork returns, again through the Dispatcher.
        /// </summary>
        void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // ProgressBar changed completed...
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }

        /// <summary>
        /// Runs on the worker thread, so it only sleeps and reports, and leaves all UI work to the
        /// two handlers above.
        /// </summary>
        void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked only here, once, before any reporting begins.
            if (!_BackWorker.CancellationPending)
            {
                // ProgressBar changing...
                if (!gIsIndeterminate)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // Together with the loop's i++, this raises i by 11 per pass. The reported
                        // values are 10, 21, 32, 43 and so on, one second apart.
                        i = i + 10;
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
        /// Helper for splitting a name before rename and for sending a share link by email.
        /// </summary>
        private CommonFactory _comm = new CommonFactory();
        /// <summary>
        /// Replaced in the constructor by the application's token; its TokenString and Id go with
        /// every request, and its host names build request and download URLs.
        /// </summary>
        private Token _token = new Token();
        /// <summary>
        /// Title stack plus folder IDs: OriginalFolderID marks the top-level shared list,
        /// NowFolderID the folder on screen, and ParentFolderID the folder one level up.
        /// </summary>
        PageTitleNavigation _pagetitle;
        /// <summary>
        /// Client of the most recent folder load; menu actions send their requests through this
        /// same instance.
        /// </summary>
        InfoRelay _inforelay;
        /// <summary>
        /// Turns reply elements into the SpaceListItem collections bound to SharedList.
        /// </summary>
        private SharesViewModel getfolder = new SharesViewModel();
        /// <summary>
        /// Item whose context menu was last opened; every Menu*_click and the rename prompt act on
        /// it.
        /// </summary>
        SpaceListItem mysyncitem;
        /// <summary>
        /// Used to reject a typed rename value before it is sent.
        /// </summary>
        private Verification _verification = new Verification();
        /// <summary>
        /// The menu currently open, kept so the back key can close it instead of leaving the page.
        /// </summary>
        ContextMenu _menu;

        //file type
        private List<string> musictype = new List<string> { "MP3", "WMV" };
        /// <summary>
        /// WMV is also in musictype, and that list is tested first in SelectionChanged; both
        /// branches launch the same player, so the result does not change.
        /// </summary>
        private List<string> vediotype = new List<string> { "WMV", "AVI", "MP4", "WAV"};
        /// <summary>
        /// Types opened in the web browser through a direct download link.
        /// </summary>
        private List<string> filetype = new List<string> { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML"};
        /// <summary>
        /// Types sent to the photo viewer page.
        /// </summary>
        private List<string> imagetype = new List<string> { "JPG", "PNG", "JPEG" };

        /// <summary>
        /// Maps a non-zero reply status to a message for the user.
        /// </summary>
        FenbeTec.ErrorCode _error = new FenbeTec.ErrorCode();
        //Menu_MessageBox
        MessagePrompt messagePrompt;
        /// <summary>
        /// Part of the name that the rename prompt does not show; it is set in MenuRename_click and
        /// appended again to whatever the user types.
        /// </summary>
        private string renameext = "";
        /// <summary>
        /// Horizontal position where the last touch manipulation on the list started.
        /// </summary>
        private double listselectpoint;

        /// <summary>
        /// Steps run in order: buttons are labelled after InitializeComponent, Init runs before
        /// ShowProgress, and the token is read before the first request. OriginalFolderID is set to
        /// "" before OpenFolder(""), so that call takes the shared-list path.
        /// </summary>
        public MyShares()
        {
            InitializeComponent();
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_setting_btn");
            this.Init();

            // Placeholder menu so that OnBackKeyPress can read _menu.IsOpen before the user has
            // opened any menu.
            _menu = new ContextMenu();
            // Set initial state.
            _menu.IsOpen = false;

            _token = (Application.Current as App).App_Token;
            // Hidden until the first completion handler shows it again.
            this.ApplicationBar.IsVisible = false;

            _Progress.ShowProgress("", 25, 5);
            _pagetitle = Resources["PageTitleNavigation"] as PageTitleNavigation;
            // An empty ID stands for the top-level shared list; OpenFolder compares against it to
            // pick the request type.
            _pagetitle.OriginalFolderID = "";
            _pagetitle.ParentFolderID = "";
            // Pushes the page title as the first stack entry. The back key counts entries against
            // this base.
            _pagetitle.GetNowTitle(FenbeTec.Res.LocalizedStrings.getString("Share_MyShares"),
                PageTitleNavigation.PAGEEVENT.PUSH);
            // Loads the top-level list. The reply arrives later in ir_ApiCompleted.
            OpenFolder("");
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        /// <summary>
        /// Runs on every load of the page, for example on return from the photo viewer. If
        /// SelectionChanged saved a folder under NowFolderRoot, that folder is browsed again. This
        /// sends a second request on top of the constructor's.
        /// </summary>
        void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (messagePrompt != null)
            {
                messagePrompt = null;
            }

            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                _pagetitle.NowFolderID = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();
                OpenFolderBrowse(PhoneApplicationService.Current.State["NowFolderRoot"].ToString());
            }
        }

        #region INFORELAY FOLDER_BROWSE LOAD DATA
        /// <summary>
        /// Chooses the request by ID. With OriginalFolderID "", OpenFolder("") asks for the
        /// shared-folder list, which ir_ApiCompleted handles. Any other ID, such as "42", goes to
        /// OpenFolderBrowse("42").
        /// </summary>
        private void OpenFolder(string Folder)
        {
            if (Folder != _pagetitle.OriginalFolderID)
            {
                OpenFolderBrowse(Folder);
                return;
            }
            // A fresh client each time, so only this handler is attached to it; it also replaces
            // the instance that later menu actions will use.
            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            _inforelay.ApiCompleted += this.ir_ApiCompleted;
            _inforelay.FolderGetSharedFolderList(_token.TokenString, _token.Id);
            // Recorded right after sending; completion and menu handlers later read it to reload
            // the same view.
            _pagetitle.NowFolderID = Folder;
        }
        private void OpenFolderBrowse(string Folder)
        {
            // Same pattern as OpenFolder: new client, one handler, and the sort order is taken
            // from the app settings.
            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            _inforelay.ApiCompleted += this.irFolderBrowse_ApiCompleted;
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder, 1, (Application.Current as App).App_SettingFileSort, 1);
            _pagetitle.NowFolderID = Folder;
        }

        void irFolderBrowse_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On transport failure, the app bar is shown again and the overlay hidden so the page
            // stays usable, and the handler is detached.
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                this.ApplicationBar.IsVisible = true;
                this._Progress.HideProgress();
                this._inforelay.ApiCompleted -= this.irFolderBrowse_ApiCompleted;
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            // "0" is success; any other status is turned into a message by _error.
            if (root.Element("status").Value == "0")
            {
                // Stores the parent folder's ID so the back key can browse one level up.
                if (root.Element("parentfolder") != null)
                {
                    _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                }
                // Descendants() searches at any depth, so folder and file elements are both
                // collected wherever they sit in the reply.
                IEnumerable<XElement> fileitems = from item in xDoc.Descendants()
                                                  where (item.Name == "folder"
                                                  || item.Name == "file")
                                                  select item;
                // An empty folder still shows one row: a placeholder item that has only the
                // localized empty-folder text as its name.
                if (fileitems.Count() != 0)
                {
                    SharedList.ItemsSource = getfolder.FolderBrowseLoadData(fileitems);
                    if (root.Element("parentfolder") != null)
                    {
                        _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                    }
                    // PEEK refreshes the shown title without changing the stack.
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                }
                else
                {
                    List<SpaceListItem> SpaceItems = new List<SpaceListItem>();
                    SpaceItems.Add(new SpaceListItem 
                    {
                        FolderName = FenbeTec.Res.LocalizedStrings.getString("fool_proof_folder_empty"),
                    });
                    if (root.Element("parentfolder") != null)
                    {
                        _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                    }
                    SharedList.ItemsSource = SpaceItems;
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }

            // Shown after the first reply, whatever its status.
            if (this.ApplicationBar.IsVisible == false)
            {
                this.ApplicationBar.IsVisible = true;
            }
            this._Progress.HideProgress();
            // Detached so later requests through this reused client do not run this handler again.
            this._inforelay.ApiCompleted -= this.irFolderBrowse_ApiCompleted;
        }

        //VIEW
        void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Handles replies made of "entry" elements, the shape the shared-list request returns.
            // Its error path matches irFolderBrowse_ApiCompleted.
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                this.ApplicationBar.IsVisible = true;
                this._Progress.HideProgress();
                this._inforelay.ApiCompleted -= this.ir_ApiCompleted;
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                IEnumerable<XElement> fileitems = from item in xDoc.Descendants()
                                                  where (item.Name == "entry")
                                                  select item;
                if (fileitems.Count() != 0)
                {
                    // LoadData reads entry elements, unlike FolderBrowseLoadData used for browse
                    // replies.
                    SharedList.ItemsSource = getfolder.LoadData(fileitems);
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                }
                else
                {
                    List<SpaceListItem> SpaceItems = new List<SpaceListItem>();
                    SpaceItems.Add(new SpaceListItem 
                    { 
                        FolderName = FenbeTec.Res.LocalizedStrings.getString("fool_proof_folder_empty"),
                    });
                    SharedList.ItemsSource = SpaceItems;
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }

            if (this.ApplicationBar.IsVisible == false)
            {
                this.ApplicationBar.IsVisible = true;
            }
            this._Progress.HideProgress();
            this._inforelay.ApiCompleted -= this.ir_ApiCompleted;
        }
        #endregion

        #region MenuFunction
        /// <summary>
        /// Finds the list item behind the menu by taking the menu's DataContext, getting its
        /// ListBoxItem container, and reading that container's data into mysyncitem.
        /// </summary>
        void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            ListBoxItem targetListBoxItem = this.SharedList.ItemContainerGenerator.ContainerFromItem(((ContextMenu)sender).DataContext) as ListBoxItem;
            _menu = (ContextMenu)sender;
            _menu.IsOpen = true;
            mysyncitem = targetListBoxItem.DataContext as SpaceListItem;
            MenuItem _menuitem = _menu.Items[0] as MenuItem;
            _menu.IsOpen = true;
            // MarkID "1" means the item is starred, so the first menu item becomes "remove star";
            // otherwise it adds a star. The handler is removed before it is added, so reopening
            // the menu does not stack duplicate subscriptions of the same handler.
            if (mysyncitem.MarkID == "1")
            {
                if (_menuitem != null)
                {
                    _menuitem.Click -= MenuRemoveStar_click;
                }
                _menuitem.Header = FenbeTec.Res.LocalizedStrings.getString("long_click_remove_star");
                _menuitem.Click += MenuRemoveStar_click;
            }
            else
            {
                if (_menuitem != null)
                {
                    _menuitem.Click -= MenuAddStar_click;
                }
                _menuitem.Click += MenuAddStar_click;
            }
        }
        /// <summary>
        /// Keeps the IsOpen flag that the back key checks in step with the menu.
        /// </summary>
        void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            _menu.IsOpen = false;
        }

        /// <summary>
        /// Sends mark "1" for the selected item; the bool tells the service whether the ID is a
        /// folder. The handler is attached after the call, so the reply must arrive asynchronously.
        /// </summary>
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FolderID, "1");
            }
            else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FolderID, "1");
            }
            _inforelay.ApiCompleted += Menu_ApiCompleted;
        }

        /// <summary>
        /// Same request as adding a star, but with an empty mark, which clears it.
        /// </summary>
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
            _inforelay.ApiCompleted += Menu_ApiCompleted;
        }

        /// <summary>
        /// On success, reloads whatever is on screen. At the original folder, the shared-list
        /// request runs; otherwise the current folder is browsed again.
        /// </summary>
        private void Menu_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_ApiCompleted;
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                if (_pagetitle.NowFolderID == _pagetitle.OriginalFolderID)
                {
                    OpenFolder(_pagetitle.NowFolderID);
                }
                else
                {
                    OpenFolderBrowse(_pagetitle.NowFolderID);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_ApiCompleted;
        }

        /// <summary>
        /// Asks for confirmation with the item's name formatted into the message. Only OK sends
        /// FileRemove or FolderRemove, depending on IsFolder.
        /// </summary>
        protected void MenuDelete_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult result = MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("long_click_delete") + "\n" +
                                                     string.Format(FenbeTec.Res.LocalizedStrings.getString("dialog_delete_confirm"), mysyncitem.FolderName),
                "BRIVERIA WebStorage", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                _Progress.ShowProgress("", 150, 5);
                if (!mysyncitem.IsFolder)
                {
                    _inforelay.FileRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += Menu_DeleteCompleted;
                }
                else
                {
                    _inforelay.FolderRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += Menu_DeleteCompleted;
                }
            }
        }

        /// <summary>
        /// SplitReName's first part fills the prompt for editing; the second is kept in renameext
        /// and added back when the prompt completes.
        /// </summary>
        protected void MenuRename_click(object sender, RoutedEventArgs e)
        {
            var name = _comm.SplitReName(mysyncitem.FolderName);
            InputPrompt prompt = new InputPrompt
            {
                Message = FenbeTec.Res.LocalizedStrings.getString("box_msg_rename_folder"),
                Value = name[0],
                IsCancelVisible = true
            };
            prompt.Completed += PopRenameCompleted;
            prompt.Show();
            renameext = name[1];
        }
        /// <summary>
        /// A null result means the prompt was dismissed, so nothing happens. Empty text, and text
        /// that IsSpac flags, each get a message instead of a request.
        /// </summary>
        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result == null)
            {
                return;
            }

            string pop_name = e.Result;
            if (pop_name != "")
            {
                if (!_verification.IsSpac(pop_name))
                {
                    _Progress.ShowProgress("", 150, 5);
                    if (mysyncitem.IsFolder)
                    {
                        // The service receives the typed name with the stored extension part
                        // appended.
                        _inforelay.FolderRename(_token.TokenString, _token.Id, mysyncitem.FolderID, pop_name + renameext);
                        _inforelay.ApiCompleted += RenameFileFolder_ApiCompleted;
                    }
                    else
                    {
                        _inforelay.FileRename(_token.TokenString, _token.Id, mysyncitem.FolderID, pop_name + renameext);
                        _inforelay.ApiCompleted += RenameFileFolder_ApiCompleted;
                    }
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
        /// <summary>
        /// On success, OpenFolder(NowFolderID) reloads either the shared list or the current
        /// folder, depending on the ID.
        /// </summary>
        private void RenameFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
                _Progress.HideProgress();
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
            _Progress.HideProgress();
        }

        /// <summary>
        /// Reloads the current view through OpenFolder after a successful delete.
        /// </summary>
        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_DeleteCompleted;
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_DeleteCompleted;
        }

        /// <summary>
        /// Requests a share code with "0". Menu_ShareCompleted passes the reply's uri to the email
        /// helper.
        /// </summary>
        protected void MenuShare_click(object sender, RoutedEventArgs e)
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
            _inforelay.ApiCompleted += Menu_ShareCompleted;
        }

        private void Menu_ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                // A new delegate for the same method and target still matches the one attached, so
                // this removal works.
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ShareCompleted);
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                _comm.ShareEmail(_token.Id, root.Element("uri").Value);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ShareCompleted);
        }

        /// <summary>
        /// Same request as MenuShare_click, but the reply's sharecode is shown in a message box
        /// instead of being emailed.
        /// </summary>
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
            _inforelay.ApiCompleted += Menu_SharecodeCompleted;
        }

        private void Menu_SharecodeCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_SharecodeCompleted);
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                MessageBox.Show(string.Format(FenbeTec.Res.LocalizedStrings.getString("boxmsg_get_share_code"), root.Element("sharecode").Value));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_SharecodeCompleted);
        }
        /// <summary>
        /// Removes the item's share code. No overlay is shown, and on success the top-level shared
        /// list is reloaded whatever folder was open.
        /// </summary>
        private void MenuUnshare_click(object sender, RoutedEventArgs e)
        {
            _inforelay.FsentryDeleteSharecode(_token.TokenString, _token.Id, mysyncitem.IsFolder, mysyncitem.FolderID);
            _inforelay.ApiCompleted += MenuUnshare_ApiCompleted;
        }
        private void MenuUnshare_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _inforelay.ApiCompleted -= MenuUnshare_ApiCompleted;
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                OpenFolder("");
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _inforelay.ApiCompleted -= MenuUnshare_ApiCompleted;
        }
        #endregion

        /// <summary>
        /// An open context menu is closed first, and navigation is cancelled. Otherwise one title
        /// is popped. If one entry is left, the page is back at the top, and the shared list is
        /// reloaded. If more are left, the parent folder is browsed. Either way navigation is
        /// cancelled. Example: constructor push (1), tap folder A (2). Back pops to 1 and reloads
        /// the list. Back again pops to 0, and the page leaves for home.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (_menu.IsOpen)
            {
                _menu.IsOpen = false;
                e.Cancel = true;
            }
            else
            {
                _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.POP);
                _Progress.ShowProgress("", 30, 5);
                if (_pagetitle.PageTitlestack.Count() != 0)
                {
                    if (_pagetitle.PageTitlestack.Count() == 1)
                    {
                        OpenFolder(_pagetitle.OriginalFolderID);
                    }
                    else
                    {
                        OpenFolderBrowse(_pagetitle.ParentFolderID);
                    }
                    e.Cancel = true;
                }
                else
                {
                    // Clearing the saved folder keeps MainPage_Loaded from reopening a subfolder
                    // the next time this page loads.
                    if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                    {
                        PhoneApplicationService.Current.State.Remove("NowFolderRoot");
                    }
                    NavigationService.Navigate(new Uri("/Views/Home.xaml", UriKind.Relative));
                    _Progress.HideProgress();
                }
            }
        }

        #region GetBasicHelp
        /// <summary>
        /// Handles a reply that carries a folder id. On success it browses that folder with its own
        /// client, feeding the result to ir_ApiCompleted, and makes that folder current.
        /// </summary>
        private void info_Help(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                return;
            }
            XDocument xDoc = XDocument.Parse(e.Result);
            XElement root = xDoc.Root;
            if (root.Element("status").Value == "0")
            {
                InfoRelay _IR = new InfoRelay("https://" + _token.Inforelay);
                _IR.ApiCompleted += this.ir_ApiCompleted;
                _IR.FolderBrowse(_token.TokenString, _token.Id, root.Element("id").Value, 1, (Application.Current as App).App_SettingFileSort, 1);
                _pagetitle.NowFolderID = root.Element("id").Value;
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
            _Progress.HideProgress();
        }
        #endregion

        #region AppBntFunction

        /// <summary>
        /// Reloads the view on screen; OpenFolder dispatches by NowFolderID.
        /// </summary>
        protected void appbntrefresh_click(object sender, EventArgs e)
        {
            _Progress.ShowProgress("", 150, 5);
            OpenFolder(_pagetitle.NowFolderID);
        }
        protected void appbntresearch_click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }
        protected void appbntsetting_click(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
        }

        #endregion

        #region ListBoxFunction
        private void SharedList_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            // Only the X coordinate of the touch origin is kept.
            listselectpoint = e.ManipulationOrigin.X;
        }
        private void SharedList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SpaceListItem item;
            string linkurl;
            // Setting SelectedIndex to -1 at the end raises this event again, and this guard
            // ignores that second call.
            if (SharedList.SelectedIndex == -1) { return; }
            item = e.AddedItems[0] as SpaceListItem;
            // Folders are handled first. The title is pushed before browsing so the back key has
            // an entry to pop.
            if (item.TypeStr.ToUpper().Equals("FOLDER"))
            {
                _Progress.ShowProgress("Loading", 30, 5);
                _pagetitle.GetNowTitle(item.FolderName, PageTitleNavigation.PAGEEVENT.PUSH);
                OpenFolderBrowse(item.FolderID);
            }
            else if (musictype.Contains(item.TypeStr.ToUpper()))
            {
                // Direct download link built from the relay host, the session token and the item's
                // ID; the media player streams from it.
                linkurl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString +
                    "/?dis=79121237&fi=" + item.FolderID + "&pv=1";
                MediaPlayerLauncher mediaPlayerLauncher = new MediaPlayerLauncher();
                mediaPlayerLauncher.Media = new Uri(linkurl, UriKind.Absolute);
                mediaPlayerLauncher.Location = MediaLocationType.Data;
                mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
                mediaPlayerLauncher.Show();
            }
            else if (imagetype.Contains(item.TypeStr.ToUpper()))
            { //PhotoBox
                // Only navigates. The item's ID is passed through application state, saved below.
                NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
            }
            else if (vediotype.Contains(item.TypeStr.ToUpper()))
            {
                linkurl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString +
                    "/?dis=79121237&fi=" + item.FolderID + "&pv=1";
                MediaPlayerLauncher mediaPlayerLauncher = new MediaPlayerLauncher();
                mediaPlayerLauncher.Media = new Uri(linkurl, UriKind.Absolute);
                mediaPlayerLauncher.Location = MediaLocationType.Data;
                mediaPlayerLauncher.Controls = MediaPlaybackControls.All;
                mediaPlayerLauncher.Show();
            }
            else if (filetype.Contains(item.TypeStr.ToUpper()))
            {
                // Documents open in the phone's browser using the same download link as media.
                linkurl = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString +
                "/?dis=79121237&fi=" + item.FolderID + "&pv=1";
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(linkurl, UriKind.Absolute);
                webBrowserTask.Show();
            }
            else
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("Msg_file_type_not_support"));
            }
            //save state
            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                PhoneApplicationService.Current.State.Remove("FolderID");
            }
            PhoneApplicationService.Current.State.Add("FolderID", item.FolderID);

            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
            }
            PhoneApplicationService.Current.State.Add("NowFolderRoot", _pagetitle.NowFolderID);

            // Clears the selection so the same item can be tapped again. This re-enters the
            // handler, which returns at the -1 check.
            SharedList.SelectedIndex = -1;
        }
        #endregion
    }
}
