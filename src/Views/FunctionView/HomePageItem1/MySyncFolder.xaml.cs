/*
 * Browses the user's sync folder on the storage service as a phone page, lists its folders and
 * files, and acts on them. The constructor asks InfoRelayHelper for the sync folder's root ID;
 * info_Help then requests page 1 of that folder, and ir_ApiCompleted binds the parsed entries to
 * MySyncFolderList. Every request runs through the shared _inforelay field: a method starts the
 * call, attaches a completion handler, and that handler detaches itself, shows any error and hides
 * the progress bar. The current folder ID and the parent folder ID live in the _pagetitle
 * resource. The current folder ID is also copied into PhoneApplicationService state under
 * "NowFolderRoot", so that MainPage_Loaded can reopen it when the user returns to this page.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using FenbeTec.ViewModel;
using FenbeTec.Model;
using Com.Webstorage.Api;
using System.Xml.Linq;
using Com.Webstorage.Api.Helper;
using FenbeTec.UserStorage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using FenbeTec.Res;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;
using System.Threading;
using Com.Webstorage.Api.Http;
using System.IO;
using FenbeTec.Views.FunctionView.HomePageItem2;
using System.Collections.Generic;

namespace FenbeTec.Views.FunctionView.HomePageItem1
{
    public partial class MySyncFolder : PhoneApplicationPage
    {
        /// <summary>
        /// Relative URI handed to the NavigationService when the back key leaves this page for the
        /// home view.
        /// </summary>
        private string _Url = "";
        MySyncFolderViewModel getfolder = new MySyncFolderViewModel();
        CommonFactory _comm = new CommonFactory();
        FenbeTec.Model.Token _token = new FenbeTec.Model.Token();
        Verification _verification = new Verification();
        /// <summary>
        /// Small progress indicator shown during browse and menu requests; Init creates it, so Init
        /// must run before any ShowProgress call.
        /// </summary>
        private UcProgressBar _Progress;
        /// <summary>
        /// Worker that drives the timed upload progress in gBackWorker_DoWork; Init creates it and
        /// wires its handlers.
        /// </summary>
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// Read by gBackWorker_DoWork to choose between stepped progress reports and a single
        /// one-second wait; it is false by default.
        /// </summary>
        private bool gIsIndeterminate;
        /// <summary>
        /// Full-screen progress overlay used only while a photo upload is running.
        /// </summary>
        private UcProgressBarFull _ProgressFull;
        /// <summary>
        /// Upper-case extensions that SelectionChanged streams in the media player; WMV is also in
        /// the video list, but this list is checked first.
        /// </summary>
        List<String> musictype = new List<string> { "MP3", "WMV", "WAV" };
        /// <summary>
        /// Upper-case extensions that are streamed in the media player, checked after the music and
        /// image lists.
        /// </summary>
        List<String> vediotype = new List<string> { "AVI", "MP4", "MPEG", "MPG", "M4V", "MOV", "MKV", "VOB", "VCD", "SVCD", "RM", "RMVB", "DIVX", "WMV", "3GP", "3GPP", "FLV" };
        /// <summary>
        /// Upper-case document extensions that are opened through the web browser task.
        /// </summary>
        List<String> filetype = new List<string> { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX","XLS","XML" };
        /// <summary>
        /// Upper-case extensions that open the photo viewer page.
        /// </summary>
        List<String> imagetype = new List<string> { "JPG", "PNG", "JPEG" };
        /// <summary>
        /// Extension part split off in MenuRename_click and appended again in PopRenameCompleted,
        /// so the user edits only the base name.
        /// </summary>
        String renameext = "";
        private PageTitleNavigation _pagetitle;
        ErrorCode _error = new ErrorCode();
        private InfoRelay _inforelay;
        /// <summary>
        /// Entry whose context menu was opened last; every context-menu action (star, share,
        /// rename, delete) reads its FolderID and IsFolder.
        /// </summary>
        private SpaceListItem mysyncitem;
        /// <summary>
        /// Context menu that is open now, kept so that OnBackKeyPress can close it instead of
        /// leaving the page.
        /// </summary>
        private ContextMenu menu;
        /// <summary>
        /// Set when the list is scrolled to the bottom; only Offset_ir_ApiCompleted clears it, so a
        /// second next-page request cannot start while one is running.
        /// </summary>
        private bool _loadingnextpage;
        /// <summary>
        /// Popup from the create button; OnBackKeyPress hides it while it is open, and
        /// MainPage_Loaded drops the reference.
        /// </summary>
        MessagePrompt messagePrompt;
        /// <summary>
        /// Photo stream picked by the user. It is held until the name prompt is cancelled or the
        /// upload completes, and it is disposed at either point.
        /// </summary>
        private System.IO.Stream ChoosePhoto;
        /// <summary>
        /// Page number to request next while scrolling, computed as the server's last pageno plus
        /// one.
        /// </summary>
        private int _NextPage = 1;
        /// <summary>
        /// Whether the last appended page reported hasnextpage "1"; only Offset_ir_ApiCompleted
        /// sets it.
        /// </summary>
        private bool _hasnextpage;
        /// <summary>
        /// Backing field for the lazily created ViewModel property.
        /// </summary>
        private MySyncFolderViewModel viewModel;
        /// <summary>
        /// Constructor for the Page.
        /// </summary>
        public MySyncFolder()
        {
            // Must run first so that ApplicationBar and the XAML resources exist before the
            // localization code below reads them.
            InitializeComponent();

            //讓多國語系抓到正確的值( App Bar Buttons )
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[0]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_create_new_btn");
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[1]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_refresh_btn");
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[2]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)this.ApplicationBar.Buttons[3]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_setting_btn");
            //讓多國語系抓到正確的值( Menu Items )
            ((ApplicationBarMenuItem)this.ApplicationBar.MenuItems[0]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_menu_upload_pic_from_phone");
            ((ApplicationBarMenuItem)this.ApplicationBar.MenuItems[1]).Text = FenbeTec.Res.LocalizedStrings.getString("menu_create_new_folder");

            // Init creates _Progress, which the ShowProgress call below needs.
            this.Init();
            // The app-wide token supplies the session string, the user ID and the relay host names
            // used by every request on this page.
            _token = ((App)(Application.Current)).App_Token;
            menu = new ContextMenu();
            menu.IsOpen = false;
            Loaded += new RoutedEventHandler(MainPage_Loaded);

            // The app bar stays hidden until info_Help has the root folder ID, because its buttons
            // depend on a current folder.
            _Progress.ShowProgress("", 0, 0);
            this.ApplicationBar.IsVisible = false;
            _inforelay = new InfoRelay(@"https://" + _token.Inforelay);
            _pagetitle = Resources["PageTitleNavigation"] as PageTitleNavigation;
            // Pushes the page's own title entry; OnBackKeyPress later pops title entries as the
            // user climbs back up the folder tree.
            _pagetitle.GetNowTitle("MySyncFolder", PageTitleNavigation.PAGEEVENT.PUSH);
            InfoRelayHelper help = new InfoRelayHelper(@"https://" + _token.Inforelay);
            help.ApiCompleted += new InfoRelayHelper.ApiCompletedHandler(info_Help);
            // Asks for the sync folder's ID; info_Help receives the reply and starts the first
            // folder listing.
            help.FindPropfindMySyncFolder(_token.TokenString, _token.Id);

        }

        #region

        /// <summary>
        /// Handles infinite scroll. When the thumb is within 10 units of the maximum (for example,
        /// max 500 and value 492, since 492 ≥ 490), it asks for the next page, but only if no
        /// request is pending and the server reported more pages.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
        {
            ScrollBar verticalScrollBar = (ScrollBar)sender;
            // The values come back boxed as object, so they are checked for null before being
            // unboxed to double.
            Object scrollValue = verticalScrollBar.GetValue(ScrollBar.ValueProperty);
            Object scrollMaximum = verticalScrollBar.GetValue(ScrollBar.MaximumProperty);
            if (scrollValue != null && scrollMaximum != null)
            {
                double scroll = (double)scrollValue;
                double max = (double)scrollMaximum;
                

                if (scroll >= max - 10)
                {
                    if (!_loadingnextpage)
                    {
                        if (_hasnextpage)
                        {
                            this.OpenFolderBrowse(_pagetitle.NowFolderID, _NextPage);
                        }


                    }
                    // Set even when nothing was requested, so further scroll events near the
                    // bottom do nothing until Offset_ir_ApiCompleted resets the flag.
                    _loadingnextpage = true;
                }
            }
        }
        #endregion
        /// <summary>
        /// Requests the given page of a folder with the ir_ApiCompleted handler, which replaces the
        /// whole list, unlike OpenFolderBrowse, which appends. Sorting follows the app-wide
        /// App_SettingFileSort setting.
        /// </summary>
        private void OffsetFolderBrowse(string Folder, int page)
        {
            // A new InfoRelay per request means handlers attached to earlier instances no longer
            // fire for this call.
            _inforelay = new InfoRelay(@"https://" + _token.Inforelay);
            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(ir_ApiCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder, page, ((App)(Application.Current)).App_SettingFileSort, 1);
        }
        /// <summary>
        /// Collects every visual descendant of the given parent that is a T, in depth-first order.
        /// A parent that is not a DependencyObject reaches the private overload as null.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }
        /// <summary>
        /// Recursive worker for the public overload. It keeps descending into matched children, so
        /// a T nested inside another T is added as well.
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                GetVisualChildCollection(child, visualCollection);
            }
        }
        /// <summary>
        /// Runs each time the page loads, including on return from another page. If "NowFolderRoot"
        /// state exists, the folder the user was in is made current and reloaded.
        /// </summary>
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Forgets any earlier popup so OnBackKeyPress no longer treats it as open.
            if (messagePrompt != null)
                messagePrompt = null;
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                {
                    _pagetitle.NowFolderID = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();

                    OpenFolder(PhoneApplicationService.Current.State["NowFolderRoot"].ToString());
                }
        }

        #region "左鍵"

        /// <summary>
        /// Stars the context-menu entry. The mark value "1" sets the star (MenuRemoveStar_click
        /// sends an empty value to clear it), and the flag tells the service whether the ID is a
        /// folder or a file.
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
            // The handler goes onto the same _inforelay instance that issued the request and
            // removes itself when it runs.
            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);

        }
        /// <summary>
        /// Clears the star on the context-menu entry by sending an empty mark value; the result is
        /// handled by Menu_ApiCompleted, as in MenuAddStar_click.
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

            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);

        }
        /// <summary>
        /// Shared completion handler for starring and unstarring. Status "0" means success and
        /// reloads the current folder so the star icon updates; any other status is mapped to a
        /// message by ErrorCode.InfoRelayError.
        /// </summary>
        private void Menu_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                // Removing a new delegate works because delegate equality compares target and
                // method, so this detaches the instance attached earlier.
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);
                return;
            }
            try
            {
                XDocument result = XDocument.Parse(e.Result);
                XElement doc = result.Root;
                // Every response handled on this page is XML with a "status" child of the root,
                // where "0" means success.
                if (doc.Element("status").Value.ToString() == "0")
                {
                    OpenFolder(_pagetitle.NowFolderID);

                }
                else
                {
                    MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
                }
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ApiCompleted);
                _Progress.HideProgress();

            }
            catch (ArgumentNullException)
            {

            }
        }
        /// <summary>
        /// Requests a share link for the selected entry; Menu_ShareCompleted passes the returned
        /// URI to CommonFactory.ShareEmail.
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

            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_ShareCompleted);

        }
        /// <summary>
        /// On success, reads the "uri" element and hands it to CommonFactory.ShareEmail together
        /// with the user ID; otherwise it shows the mapped error.
        /// </summary>
        private void Menu_ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ShareCompleted);
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;
            if (doc.Element("status").Value.ToString() == "0")
            {
                _comm.ShareEmail(_token.Id, doc.Element("uri").Value.ToString());


            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_ShareCompleted);
        }
        /// <summary>
        /// Opens a rename prompt prefilled with the name part from CommonFactory.SplitReName and
        /// stores the second part in renameext. For example, if SplitReName yields "report" and
        /// ".pdf", the prompt shows "report" and the saved ".pdf" is added back on completion.
        /// </summary>
        protected void MenuRename_click(object sender, RoutedEventArgs e)
        {
                string[] fileformat = _comm.SplitReName(mysyncitem.FolderName);
                InputPrompt dialog = new InputPrompt();
                dialog.Message = LocalizedStrings.getString("box_msg_rename_folder");
                dialog.Value = fileformat[0];
                dialog.IsCancelVisible = true;
                dialog.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopRenameCompleted);
                dialog.Show();
                // Set after Show returns but before the user can confirm, because the prompt
                // completes later, through PopRenameCompleted.
                renameext = fileformat[1];

        }
        /// <summary>
        /// A null Result means the prompt was cancelled, so nothing is sent. An empty name and a
        /// name that _verification.IsSpac flags are rejected with a message. Otherwise the new name
        /// plus renameext goes to FolderRename or FileRename, depending on the entry type.
        /// </summary>
        void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result == null)
            {
                return;
            }
            else
            {
                string result = e.Result;
                if (result != "")
                {
                    if (_verification.IsSpac(result) == false)
                    {
                        _Progress.ShowProgress("", 150, 5);
                        if (mysyncitem.IsFolder)
                        {
                            _inforelay.FolderRename(_token.TokenString, _token.Id, mysyncitem.FolderID, result + renameext);
                            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                        }
                        else
                        {
                            _inforelay.FileRename(_token.TokenString, _token.Id, mysyncitem.FolderID, result + renameext);
                            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(RenameFileFolder_ApiCompleted);

                        }
                    }
                    else
                    {
                        MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
                }
                

                
            }
        }
        /// <summary>
        /// On status "0", reloads the current folder so the new name is shown; otherwise it shows
        /// the mapped error. It detaches itself in both cases.
        /// </summary>
        private void RenameFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
                _Progress.HideProgress();
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;
            if (doc.Element("status").Value.ToString() == "0")
            {
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(RenameFileFolder_ApiCompleted);
            _Progress.HideProgress();
        }
        /// <summary>
        /// Asks for confirmation with the entry's name in an OK/Cancel box; only OK sends
        /// FileRemove or FolderRemove, chosen by IsFolder.
        /// </summary>
        protected void MenuDelete_click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult dialogResult = MessageBox.Show(LocalizedStrings.getString("long_click_delete") + "\n" + string.Format(LocalizedStrings.getString("dialog_delete_confirm"), mysyncitem.FolderName), "BRIVERIA WebStorage", MessageBoxButton.OKCancel);
            if (dialogResult == MessageBoxResult.OK)
            {
                _Progress.ShowProgress("", 150, 5);
                if (!mysyncitem.IsFolder)
                {
                    _inforelay.FileRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_DeleteCompleted);
                }
                else
                {
                    _inforelay.FolderRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_DeleteCompleted);
                }
            }
        }
        /// <summary>
        /// Reloads the current folder after a successful delete so the removed entry disappears;
        /// other statuses show the mapped error.
        /// </summary>
        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_DeleteCompleted);
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;
            if (doc.Element("status").Value.ToString() == "0")
            {
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_DeleteCompleted);
        }
        /// <summary>
        /// Requests the same share code as MenuShare_click, but Menu_SharecodeCompleted shows the
        /// code in a message box instead of emailing a link.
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

            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Menu_SharecodeCompleted);

        }
        /// <summary>
        /// On status "0", the "sharecode" element is put into the localized message format and
        /// shown.
        /// </summary>
        private void Menu_SharecodeCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_SharecodeCompleted);
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;
            if (doc.Element("status").Value.ToString() == "0")
            {
                MessageBox.Show(string.Format(FenbeTec.Res.LocalizedStrings.getString("boxmsg_get_share_code"), doc.Element("sharecode").Value.ToString()));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Menu_SharecodeCompleted);
        }

        #endregion
        #region "下工具列"
        //建立
        protected void appbntadd_click(object sender, EventArgs e)
        {
                // The popup's body is a UcPopUpButtonMenu that offers the create actions.
                messagePrompt = new MessagePrompt();
                messagePrompt.Title = "";
                //關閉內建的匡
                messagePrompt.IsAppBarVisible = false;
                messagePrompt.IsCancelVisible = false;

                messagePrompt.Body = new UcPopUpButtonMenu();
                // Replaces any stored root with the current folder, so that MainPage_Loaded
                // reopens this folder when the user comes back from a page the popup leads to.
                // With no current folder, the key is just removed.
                if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                    PhoneApplicationService.Current.State.Remove("NowFolderRoot");
                if (!string.IsNullOrEmpty(_pagetitle.NowFolderID))
                    PhoneApplicationService.Current.State.Add("NowFolderRoot", _pagetitle.NowFolderID);
                BitmapImage closeIcon = new BitmapImage();
                closeIcon.UriSource = new Uri("Images/appbar/appbar.close.rest.png", UriKind.Relative);

                // The default popup buttons are replaced by one collapsed button, so the popup
                // shows no visible action buttons of its own.
                messagePrompt.ActionPopUpButtons.Clear();
                RoundButton hide = new RoundButton();
                hide.Content = "Hide";
                hide.Visibility = Visibility.Collapsed;
                hide.ImageSource = closeIcon;
                messagePrompt.ActionPopUpButtons.Add(hide);
                messagePrompt.Show();
        }

        //重新整理
        protected void appbntrefresh_click(object sender, EventArgs e)
        {
            // Clears the bound items first, so that stale entries are not left in the collection
            // while the reload is in flight.
            ViewModel.Items.Clear();
            _Progress.ShowProgress("", 150, 5);
            OpenFolder(_pagetitle.NowFolderID);
        }
        protected void appbntsetting_click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
        }

        protected void appbntsearch_click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }


        #endregion
        #region "上工具列"

        /// <summary>
        /// Prompts for a new folder name; PopUpPromptStringCompleted checks it and creates the
        /// folder under the current one.
        /// </summary>
        protected void NewFolder_click(object sender, EventArgs e)
        {
                InputPrompt NewFolderPrompt = new InputPrompt();
                NewFolderPrompt.Message = LocalizedStrings.getString("box_msg_rename_folder");
                NewFolderPrompt.IsCancelVisible = true;
                NewFolderPrompt.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopUpPromptStringCompleted);
                NewFolderPrompt.Show();
        }
        /// <summary>
        /// Cancel gives a null Result and does nothing. The name must be non-empty, pass the
        /// _verification.IsSpac check, and be shorter than 255 characters: 254 characters is sent,
        /// 255 is rejected.
        /// </summary>
        void PopUpPromptStringCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result != null)
            {
                if (e.Result != "")
                {
                    if (_verification.IsSpac(e.Result) == false)
                    {
                        //小於255
                        if (e.Result.Length < 255)
                        {
                            _Progress.ShowProgress("", 150, 5);
                            _inforelay.FolderCreate(_token.TokenString, _token.Id, _pagetitle.NowFolderID, e.Result);
                            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(NewFileFolder_ApiCompleted);
                        }
                        else
                        {
                            MessageBox.Show(LocalizedStrings.getString("box_msg_error_over_folder_limited"));
                        }
                    }
                    else
                    {
                        MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
                }
            }
        }
        /// <summary>
        /// Reloads the current folder after a successful create so the new folder appears; other
        /// statuses show the mapped error.
        /// </summary>
        private void NewFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(NewFileFolder_ApiCompleted);
                _Progress.HideProgress();
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;
            if (doc.Element("status").Value.ToString() == "0")
            {
                OpenFolder(_pagetitle.NowFolderID);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(NewFileFolder_ApiCompleted);
            _Progress.HideProgress();
        }
        #endregion

        /// <summary>
        /// Lets the user pick a photo from the phone; cct_Completed then asks for the name to
        /// upload it under.
        /// </summary>
        protected void menuupload_click(object sender, EventArgs e)
        {
            PhotoChooserTask cct = new PhotoChooserTask();
            cct.Completed += new EventHandler<PhotoResult>(cct_Completed);
            cct.Show();
        }
        /// <summary>
        /// A null ChosenPhoto (picker dismissed) ends the flow. Otherwise the stream is kept and
        /// the name prompt defaults to the current local time as 14 digits (yyyyMMddHHmmss).
        /// </summary>
        private void cct_Completed(object sender, PhotoResult e)
        {
            if (e.ChosenPhoto != null)
            {
                ChoosePhoto = e.ChosenPhoto;
                InputPrompt inp = new InputPrompt();
                inp.Message = LocalizedStrings.getString("box_msg_rename_folder");
                inp.Value = DateTime.Now.ToString("yyyyMMddHHmmss");
                inp.IsCancelVisible = true;
                inp.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopChoosePhotCompleted);
                inp.Show();

            }
        }
        /// <summary>
        /// Cancel disposes the held photo stream. An empty name or one flagged by IsSpac shows a
        /// message and re-opens the same prompt, keeping the stream for the next try. A valid name
        /// starts the simulated progress and posts the photo to the web relay's direct upload
        /// endpoint.
        /// </summary>
        void PopChoosePhotCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result == null)
            {
                ChoosePhoto.Dispose();
                return;
            }
            else
            {
                string result = e.Result;
                if (result != "")
                {
                    if (_verification.IsSpac(result) == false)
                    {
                        // RunWorkerAsync throws if the worker is already running, so it is started
                        // only when idle.
                        if (!this._BackWorker.IsBusy)
                        {
                            this._BackWorker.RunWorkerAsync();
                        }
                        _ProgressFull.ShowProgress(LocalizedStrings.getString("progress_msg_uploading"), 0, 0);
                        // Form fields for the upload: "at" is a URL-encoded default attribute
                        // string, "pa" is the target folder, "rn" is the file name with ".jpg" in
                        // Base64 of its UTF-8 bytes, "filename" is the same name in plain text,
                        // and "udata" is the photo stream itself.
                        Dictionary<string, object> parameters = new Dictionary<string, object>
                            {
						        {"at", System.Net.HttpUtility.UrlEncode(new Com.Webstorage.Api.Entity.Attribute().ToString())},
						        {"pa", _pagetitle.NowFolderID},
						        {"rn", System.Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(result+".jpg"))},
						        {"filename", result+".jpg"},
						        {"udata", ChoosePhoto}
					        };
                        // The token string is part of the upload path, so the upload needs no
                        // separate login call.
                        SimpleUpload po = new SimpleUpload
                        {
                            url = "https://" + _token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237",
                            parameters = parameters
                        };
                        po.UploadCompleted += new SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
                        po.Submit();
                    }
                    else
                    {
                        MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
                        InputPrompt inp = new InputPrompt();
                        inp.Message = LocalizedStrings.getString("box_msg_rename_folder");
                        inp.Value = DateTime.Now.ToString("yyyyMMddHHmmss");
                        inp.IsCancelVisible = true;
                        inp.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopChoosePhotCompleted);
                        inp.Show();
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
                    InputPrompt inp = new InputPrompt();
                    inp.Message = LocalizedStrings.getString("box_msg_rename_folder");
                    inp.Value = DateTime.Now.ToString("yyyyMMddHHmmss");
                    inp.IsCancelVisible = true;
                    inp.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>(PopChoosePhotCompleted);
                    inp.Show();
                }
            }
        }
        /// <summary>
        /// Reloads the folder when the upload status is "0" and maps other statuses through
        /// WebRelayError. Whatever the outcome, it then shows the app bar, hides the overlay and
        /// disposes the photo stream.
        /// </summary>
        private void po_UploadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                XDocument result = XDocument.Parse(e.Result);
                XElement doc = result.Root;
                if (doc.Element("status").Value.ToString() == "0")
                {
                    _ProgressFull.HideProgress();
                    OpenFolder(_pagetitle.NowFolderID);

                }
                else
                {
                    MessageBox.Show(_error.WebRelayError(doc.Element("status").Value.ToString()));
                }

            }
            this.ApplicationBar.IsVisible = true;
            _ProgressFull.HideProgress();
            ChoosePhoto.Dispose();
        }
        /// <summary>
        /// The back key first closes an open context menu, then an open popup. Otherwise it pops
        /// one title level and opens the parent folder, cancelling the page navigation. When the
        /// parent ID is null or "-5", it instead clears the stored root and navigates to the home
        /// view.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (menu.IsOpen)
            {
                menu.IsOpen = false;
                e.Cancel = true;
            }
            else if (messagePrompt != null && messagePrompt.IsOpen)
            {
                if (messagePrompt.IsOpen)
                {
                    messagePrompt.Hide();
                    e.Cancel = true;
                }


            }
            else
            {
                // The title stack is popped before the check, so both branches leave it one level
                // shorter.
                _pagetitle.GetNowTitle(_pagetitle.ParentTitle, PageTitleNavigation.PAGEEVENT.POP);
                _Progress.ShowProgress("", 30, 5);
                if (_pagetitle.ParentFolderID != "-5" && _pagetitle.ParentFolderID != null)
                {
                    OpenFolder(_pagetitle.ParentFolderID);
                    // Cancelling keeps the user on this page while the parent folder loads in
                    // place.
                    e.Cancel = true;
                }
                else
                {
                    // Removing the stored root keeps MainPage_Loaded from reopening a subfolder
                    // the next time this page loads.
                    if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                        PhoneApplicationService.Current.State.Remove("NowFolderRoot");

                    _Url = "/Views/Home.xaml";
                    this.NavigationService.Navigate(new Uri(_Url, UriKind.Relative));
                    _Progress.HideProgress();
                }
            }
        }

        /// <summary>
        /// Requests one page of a folder with the Offset_ir_ApiCompleted handler, which appends
        /// entries to ViewModel.Items; the scroll handler uses it to load further pages.
        /// </summary>
        private void OpenFolderBrowse(string Folder, int page)
        {
            _inforelay = new InfoRelay(@"https://" + _token.Inforelay);
            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(Offset_ir_ApiCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder, page, ((App)(Application.Current)).App_SettingFileSort, 1);
        }

        /// <summary>
        /// Appends one page of results. It records whether another page exists and which page that
        /// is. Each folder or file element becomes a SpaceListItem with a decoded name, a formatted
        /// date, a size and star and type icons. An empty page instead binds a single placeholder
        /// item.
        /// </summary>
        private void Offset_ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error == null)
                {
                    XDocument result = XDocument.Parse(e.Result);
                    XElement doc = result.Root;

                    if (doc.Element("status").Value.ToString() == "0")
                    {

                        IEnumerable<XElement> file = from c in result.Descendants()
                                                     where c.Name == "folder" || c.Name == "file"
                                                     select c;
                        IEnumerable<XElement> page = from c in result.Descendants()
                                                     where c.Name == "page"
                                                     select c;
                        foreach (XElement pageinfo in page)
                        {
                            // With hasnextpage "1" and pageno 2, _NextPage becomes 3 for the next
                            // scroll request.
                            if (pageinfo.Element("hasnextpage").Value.ToString() == "1")
                            {
                                _hasnextpage = true;
                                _NextPage = int.Parse(pageinfo.Element("pageno").Value.ToString());
                                _NextPage++;
                            }
                            else
                            {
                                _hasnextpage = false;
                            }
                        }
                        if (file.Count() != 0)
                        {
                            foreach (XElement item in file)
                            {


                                // Names arrive as Base64 of UTF-8 bytes in the "display" element.
                                string tStr = item.Element("display").Value;
                                byte[] tBase64 = Convert.FromBase64String(tStr);
                                string utf8string = UTF8Encoding.UTF8.GetString(tBase64, 0, tBase64.Length);
                                string Mark = "";
                                CommonFactory commf = new CommonFactory();
                                // markid "1" means starred; anything else gets the empty-star
                                // icon.
                                if (item.Element("markid").Value.ToString() == "1")
                                {
                                    Mark = "/FenbeTec;component/Images/icon_star_on.png";
                                }
                                else
                                {
                                    Mark = "/FenbeTec;component/Images/icon_star_off.png";
                                }
                                if (item.Name.LocalName.Equals("folder"))
                                {


                                    ViewModel.Items.Add(new SpaceListItem()
                                    {
                                        FolderID = item.Element("id").Value,
                                        CreateDate = Convert.ToDateTime(item.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                                        Size = commf.ConvertSize(Convert.ToDecimal(item.Element("treesize").Value)),
                                        FolderName = UTF8Encoding.UTF8.GetString(tBase64, 0, tBase64.Length),
                                        TypeStr = "FOLDER",
                                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                                        MarkUrl = Mark,
                                        MarkID = item.Element("markid").Value,
                                        IsFolder = true

                                    });

                                }
                                else
                                {
                                    // CommonFactory.chkSyncType returns the type string at index 0
                                    // and the icon URI at index 1, which are used below.
                                    List<string> synctype = commf.chkSyncType(UTF8Encoding.UTF8.GetString(tBase64, 0, tBase64.Length));
                                    double sizeKB = Convert.ToDouble(item.Element("size").Value) / 1024.0;
                                    ViewModel.Items.Add(new SpaceListItem()
                                    {
                                        FolderID = item.Element("id").Value,
                                        CreateDate = Convert.ToDateTime(item.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                                        Size = commf.ConvertSize(Convert.ToDecimal(item.Element("size").Value)),
                                        FolderName = UTF8Encoding.UTF8.GetString(tBase64, 0, tBase64.Length),
                                        TypeStr = synctype[0],
                                        TypeUrl = synctype[1],
                                        MarkUrl = Mark,
                                        MarkID = item.Element("markid").Value,
                                        IsFolder = false
                                    });
                                }
                            }
                        }
                        else
                        {
                            List<SpaceListItem> comitem = new List<SpaceListItem>();
                            comitem.Add(new SpaceListItem
                            {
                                FolderName = LocalizedStrings.getString("fool_proof_folder_empty")
                            });
                            // The placeholder list replaces the bound source, so the list shows
                            // only the empty-folder message.
                            MySyncFolderList.ItemsSource = comitem;
                            _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                            _pagetitle.ParentFolderID = doc.Element("parentfolder").Element("id").Value;

                        }

                    }
                    else
                    {
                        MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
                    }
                    _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(Offset_ir_ApiCompleted);
                    _Progress.HideProgress();
                    // Cleared only when the response carried no transport error, which lets the
                    // scroll handler request pages again.
                    _loadingnextpage = false;


                }
            }
            catch (NullReferenceException)
            {

                MessageBox.Show(LocalizedStrings.getString("boxmsg_operational_errors"));

            }

        }

        /// <summary>
        /// Completion of the root-folder lookup. On status "0", it starts browsing page 1 of the
        /// returned ID and records that ID as both the original and the current folder. On any
        /// outcome it hides the progress bar and shows the app bar.
        /// </summary>
        private void info_Help(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                this.ApplicationBar.IsVisible = true;
                return;
            }
            XDocument result = XDocument.Parse(e.Result);
            XElement doc = result.Root;

            if (doc.Element("status").Value.ToString() == "0")
            {
                _inforelay = new InfoRelay(@"https://" + _token.Inforelay);
                _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(ir_ApiCompleted);
                _inforelay.FolderBrowse(_token.TokenString, _token.Id, doc.Element("id").Value, 1, ((App)(Application.Current)).App_SettingFileSort, 1);
                _pagetitle.OriginalFolderID = doc.Element("id").Value;
                _pagetitle.NowFolderID = doc.Element("id").Value;

            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
            }
            _Progress.HideProgress();
            if (!this.ApplicationBar.IsVisible)
            {
                this.ApplicationBar.IsVisible = true;
            }
        }

        /// <summary>
        /// Starts loading page 1 of a folder through ir_ApiCompleted and makes it the current
        /// folder at once, before the response arrives, so later actions target it.
        /// </summary>
        private void OpenFolder(string Folder)
        {

            _inforelay = new InfoRelay(@"https://" + _token.Inforelay);
            _inforelay.ApiCompleted += new InfoRelay.ApiCompletedHandler(ir_ApiCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder, 1, ((App)(Application.Current)).App_SettingFileSort, 1);
            _pagetitle.NowFolderID = Folder;

        }

        /// <summary>
        /// Lazily creates the view model on first access, so ViewModel.Items is never null in the
        /// handlers.
        /// </summary>
        public MySyncFolderViewModel ViewModel
        {
            get
            {
                if (this.viewModel == null)
                {
                    this.viewModel = new MySyncFolderViewModel();

                }

                return this.viewModel;
            }
        }
        /// <summary>
        /// Shows the first page of a folder. On status "0", the folder and file elements are turned
        /// into items by ViewModel.LoadData and bound, or a single empty-folder placeholder is
        /// bound. In both cases the parent folder ID is stored for the back key.
        /// </summary>
        private void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(ir_ApiCompleted);
                _Progress.HideProgress();
                return;
            }
            try
            {

                XDocument result = XDocument.Parse(e.Result);
                XElement doc = result.Root;

                if (doc.Element("status").Value.ToString() == "0")
                {
                    IEnumerable<XElement> comitem = from c in result.Descendants()
                                                    where c.Name == "folder" || c.Name == "file"
                                                    select c;

                    if (comitem.Count() != 0)
                    {
                        MySyncFolderList.ItemsSource = ViewModel.LoadData(comitem);
                        _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                        // The parent ID read here is what OnBackKeyPress opens next.
                        _pagetitle.ParentFolderID = doc.Element("parentfolder").Element("id").Value;

                    }
                    else
                    {
                        List<SpaceListItem> emptylist = new List<SpaceListItem>();
                        emptylist.Add(new SpaceListItem
                        {
                            FolderName = LocalizedStrings.getString("fool_proof_folder_empty")
                        });
                        MySyncFolderList.ItemsSource = emptylist;
                        _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                        _pagetitle.ParentFolderID = doc.Element("parentfolder").Element("id").Value;
                    }

                }
                else
                {
                    MessageBox.Show(_error.InfoRelayError(doc.Element("status").Value.ToString()));
                }
                _inforelay.ApiCompleted -= new InfoRelay.ApiCompletedHandler(ir_ApiCompleted);
                _Progress.HideProgress();
            }
            catch (NullReferenceException)
            {

                MessageBox.Show(LocalizedStrings.getString("boxmsg_operational_errors"));

            }

        }

        /// <summary>
        /// Horizontal origin of the last touch that started on the list.
        /// </summary>
        private double listselectpoint;
        private void MySyncFolderList_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            listselectpoint = e.ManipulationOrigin.X;
        }
        /// <summary>
        /// Opens the tapped entry. A folder becomes current and is loaded in place. A file is
        /// dispatched by its upper-cased type: audio and video stream in the media player, images
        /// open the photo viewer page, documents open in the browser, and any other type gets a
        /// message.
        /// </summary>
        private void MySyncFolderList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 at the end raises this event again, and this guard
            // ends that second call.
            if (MySyncFolderList.SelectedIndex == -1)
                return;
            SpaceListItem l = e.AddedItems[0] as SpaceListItem;
            if (l.TypeStr.ToUpper().Equals("FOLDER"))
            {
                _pagetitle.NowFolderID = l.FolderID;
                _Progress.ShowProgress("", 30, 5);
                _pagetitle.GetNowTitle(l.FolderName, PageTitleNavigation.PAGEEVENT.PUSH);
                OpenFolder(l.FolderID);
            }
            else
            {
                if (musictype.Contains(l.TypeStr.ToUpper()))
                {
                    // Direct-download link built from the relay host, the token and the entry ID,
                    // with pv=1 added; the media player streams it from this URL.
                    string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237";
                    url += "&fi=" + l.FolderID + "&pv=1";
                    MediaPlayerLauncher m = new MediaPlayerLauncher();
                    m.Media = new Uri(url, UriKind.Absolute);
                    m.Location = MediaLocationType.Data;
                    m.Controls = MediaPlaybackControls.All;
                    m.Show();

                }
                else if (imagetype.Contains(l.TypeStr.ToUpper()))
                {
                    this.NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));

                }
                else if (vediotype.Contains(l.TypeStr.ToUpper()))
                {
                    string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237";
                    url += "&fi=" + l.FolderID + "&pv=1";
                    MediaPlayerLauncher m = new MediaPlayerLauncher();
                    m.Media = new Uri(url, UriKind.Absolute);
                    m.Location = MediaLocationType.Data;
                    m.Controls = MediaPlaybackControls.All;
                    m.Show();

                }
                else if (filetype.Contains(l.TypeStr.ToUpper()))
                {
                    string url = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237";
                    url += "&fi=" + l.FolderID + "&pv=1";
                    WebBrowserTask webBrowserTask = new WebBrowserTask();
                    webBrowserTask.Uri = new Uri(url, UriKind.Absolute);
                    webBrowserTask.Show();
                }
                else
                {
                    MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("Msg_file_type_not_support"));
                }
            }

            //紀錄先前的目錄&ID
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                // State is a dictionary, so Add on an existing key would throw; the old value is
                // removed first.
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
                PhoneApplicationService.Current.State.Add("NowFolderRoot", _pagetitle.NowFolderID);
            }
            else
            {
                PhoneApplicationService.Current.State.Add("NowFolderRoot", _pagetitle.NowFolderID);
            }

            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                PhoneApplicationService.Current.State.Remove("FolderID");
                PhoneApplicationService.Current.State.Add("FolderID", l.FolderID);
            }
            else
            {
                PhoneApplicationService.Current.State.Add("FolderID", l.FolderID);
            }


            // Clearing the selection lets the same entry be tapped again.
            MySyncFolderList.SelectedIndex = -1;
        }

        /// <summary>
        /// Records which entry the context menu belongs to by mapping the menu's DataContext to its
        /// list container. It then sets the first menu item to remove the star when MarkID is "1",
        /// or to add it otherwise.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            var item = (sender as ContextMenu).DataContext;
            ListBoxItem currentListBoxItem = MySyncFolderList.ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            mysyncitem = currentListBoxItem.DataContext as SpaceListItem;



            MenuItem staritem = menu.Items[0] as MenuItem;

            menu.IsOpen = true;
            if (mysyncitem.MarkID == "1")
            {
                // The handler is removed before being added, so opening the menu many times on a
                // starred entry leaves one subscription, not one per opening.
                if (staritem != null) staritem.Click -= new RoutedEventHandler(MenuRemoveStar_click);
                staritem.Header = FenbeTec.Res.LocalizedStrings.getString("long_click_remove_star");
                staritem.Click += new RoutedEventHandler(MenuRemoveStar_click);

            }
            else
            {
                if (staritem != null) staritem.Click -= new RoutedEventHandler(MenuAddStar_click);
                staritem.Click += new RoutedEventHandler(MenuAddStar_click);
            }


        }
        /// <summary>
        /// Keeps the shared flag in step with the menu, so the back key only closes a menu that is
        /// really open.
        /// </summary>
        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = false;
        }

        #region ProgressBar
        //開單個執行緒
        private void Init()
        {
            // Creates both progress controls and the upload worker; the constructor calls this
            // before the first ShowProgress.
            _Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _ProgressFull = new UcProgressBarFull();
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
        }
        /// <summary>
        /// Posts each progress value to the UI thread, switches the overlay to a determinate bar,
        /// and hides the app bar while the upload runs.
        /// </summary>
        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                _ProgressFull.IsIndeterminate = false;
                _ProgressFull.ProgressValue = e.ProgressPercentage;
                _Progress.ProgressValue = e.ProgressPercentage;
                this.ApplicationBar.IsVisible = false;
            });
        }
        /// <summary>
        /// Simulates upload progress, since the upload itself reports none. With gIsIndeterminate
        /// false, it reports every second starting at 10 and rising by 11 each time (10, 21, 32 …
        /// 98), and the last report is 109, when i reaches 99. Otherwise it only waits one second.
        /// </summary>
        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                //false表示否不線性，true表示是線性
                if (gIsIndeterminate == false)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // Together with the loop's own increment, this adds 11 per pass, giving
                        // ten reports in all.
                        i = i + 10;
                        _BackWorker.ReportProgress(i);//Progress change
                        Thread.Sleep(1000);
                    }
                }
                else
                {
                    Thread.Sleep(1000);
                }

            }
        }

        #endregion
    }
}
