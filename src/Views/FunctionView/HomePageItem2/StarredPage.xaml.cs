/*
 * Shows a storage account's starred folders and files in StarredList and lets the user open,
 * browse, star, unstar, share, rename or delete them through a long-press menu. The starred view
 * takes two chained SearchServer queries: the folder query fills _Enumerable, then the file query
 * decides what the list shows. Browsing into a folder goes through InfoRelay instead, and
 * _NowFolderRoot records which of the two views is current. Each menu action sends one InfoRelay
 * request for mysyncitem, the item last long-pressed. Its completion handler reloads the current
 * view and then detaches itself. The _pagetitle stack tracks depth, so the back key can step up a
 * level before leaving the page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;

using Com.Webstorage.Api;
using Com.Webstorage.Api.Http;
using Com.Webstorage.Api.Entity;

using System.Xml.Linq;
using FenbeTec.Res;
using System.Collections;

namespace FenbeTec.Views.FunctionView.HomePageItem2
{
    /// <summary>
    /// 加星號的檔案及資料夾清單
    /// </summary>
    public partial class StarredPage : PhoneApplicationPage
    {
        /// <summary>
        /// An empty string or "0" means the starred list; any other value is the id of the folder
        /// being browsed. Refresh, rename, delete and star changes all reload from this value.
        /// </summary>
        private String _NowFolderRoot = "";                 //當前所在的資料夾ID
        private String _NowFolderRootName = "";             //當前所在的資料夾名稱
        /// <summary>
        /// Filled from parentfolder/id in each browse response. OnBackKeyPress browses here when
        /// more than one title remains on the stack.
        /// </summary>
        private String _ParentFolder = "";                  //父層資料夾ID
        private String _ParentFolderName = "";              //父層資料夾名稱

        private CommonFactory _comm = new CommonFactory();
        UcProgressBar _Progress;
        BackgroundWorker _BackWorker;
        /// <summary>
        /// Only gBackWorker_DoWork reads this. When false, the worker reports stepped progress;
        /// when true, it only sleeps for one second.
        /// </summary>
        private Boolean gIsIndeterminate;                                               //是否執行跑馬燈

        private FenbeTec.Model.Token _token = new FenbeTec.Model.Token();  //放token的

        /// <summary>
        /// Turns XML entries into list items: LoadData for browse responses, LoadDataFolder and
        /// LoadDataFile for the two star queries.
        /// </summary>
        private StarredViewModel getfolder = new StarredViewModel();                    //star項目列表的class

        private PageTitleNavigation _pagetitle;

        private Verification _verification = new Verification();        //驗證格式的class

        /// <summary>
        /// TypeStr is upper-cased before it is compared with these lists, so their entries must
        /// stay upper case. WMV appears in both the music and video lists; the music check runs
        /// first, and both branches launch the same player.
        /// </summary>
        private List<String> musictype = new List<String>() { "MP3", "WMV" };           //可播放的音樂類型
        private List<String> vediotype = new List<String>() { "WMV", "AVI", "MP4", "WAV" }; //可播放的影片類型
        private List<String> filetype = new List<String>() { "DOC", "DOCX", "TXT", "PPT", "PPTX", "PDF", "XLSX", "XLS", "XML" }; //可播放的文件類型
        private List<String> imagetype = new List<String>() { "JPG", "PNG", "JPEG" };       //可總覽的圖像類型

        private Stack<String> _pageTitlestack = new Stack<String>();    //title的堆疊，判斷是否要返回上一頁

        private ErrorCode _error = new ErrorCode();     //判斷錯誤代碼的class

        /// <summary>
        /// Created once in the constructor. All the context-menu actions send their requests
        /// through this instance.
        /// </summary>
        InfoRelay _inforelay;
        /// <summary>
        /// Replaced each time a context menu opens. Every menu action reads its FileID, IsFolder,
        /// FileName or MarkID.
        /// </summary>
        StarredItem mysyncitem = new StarredItem();     //目前長按的項目的物件

        /// <summary>
        /// Starts as a closed menu so that OnBackKeyPress can read IsOpen before any long press.
        /// ContextMenu_Opened replaces it with the menu that actually opened.
        /// </summary>
        ContextMenu _menu;
        SearchServer _searchserver;
        ITransition transition;
        MessagePrompt messagePrompt;
        /// <summary>
        /// Builds the page, localizes the three app bar buttons (search, refresh, settings in index
        /// order) and starts loading the starred list.
        /// </summary>
        public StarredPage()
        {
            InitializeComponent();

            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = LocalizedStrings.getString("app_bar_search_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = LocalizedStrings.getString("app_bar_refresh_btn");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).Text = LocalizedStrings.getString("app_bar_setting_btn");
            
            // Must run before the ShowProgress call below, because Init is what creates _Progress.
            Init();
            _NowFolderRootName = "0";

            // The token has to be read before the relay URL is built and before OpenFolder runs,
            // since both use its host names, token string and id.
            _token = (Application.Current as App).App_Token;

            // Stays hidden until a load handler finishes and shows it again.
            ApplicationBar.IsVisible = false;

            _Progress.ShowProgress("", 30, 5);

            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            OpenFolder("0");

            _menu = new ContextMenu();
            _menu.IsOpen = false;

            _pagetitle = Resources["PageTitleNavigation"] as PageTitleNavigation;
            // Pushes the star title as the first entry of the title stack. OnBackKeyPress judges
            // depth from the count of this stack.
            _pagetitle.GetNowTitle(LocalizedStrings.getString("Tag_Star"), PageTitleNavigation.PAGEEVENT.PUSH);
            Loaded += MainPage_Loaded;
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        #region 資料夾瀏覽、重新整理

        /// <summary>
        /// Creates its own InfoRelay for each browse and routes the reply to ir_ApiCompleted.
        /// _NowFolderRoot is set as soon as the request is sent, not when the reply arrives.
        /// </summary>
        private void OpenFolderBrowse(String Folder)        //瀏覽資料夾內容，往下一層，並將之前Title加入堆疊
        {

            InfoRelay _inforelay = new InfoRelay("https://" + _token.Inforelay);
            _inforelay.ApiCompleted += ir_ApiCompleted;
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, Folder, 1, (Application.Current as App).App_SettingFileSort, 1);
            _NowFolderRoot = Folder;
        }

        /// <summary>
        /// Handles a folder-browse reply. It fills the list from every folder and file element, or
        /// with one placeholder row if there are none. It also stores the parent id for the back
        /// key and re-shows the app bar.
        /// </summary>
        private void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= ir_ApiCompleted;
                return;
            }
            // A status of "0" means success. Any other code is turned into a message by
            // _error.InfoRelayError, and the list keeps its previous contents.
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {

                _ParentFolder = file.Element("parentfolder").Element("id").Value;

                // Descendants matches folder and file elements at any depth of the response, not
                // only direct children of the root.
                var entry = from c in document.Descendants()
                            where c.Name == "folder" || c.Name == "file"
                            select c;

                if (entry.Count() != 0)                       //判斷是否有資料夾
                {
                    StarredList.ItemsSource = getfolder.LoadData(entry);

                    _pagetitle.ParentFolderID = file.Element("parentfolder").Element("id").Value;
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);

                }
                else                                    //如果檔案總管沒有資料夾
                {
                    // The placeholder item sets only FileName. Its TypeStr stays null, which is
                    // how StarredList_SelectionChanged recognises and ignores it.
                    List<StarredItem> statusContent = new List<StarredItem>();
                    statusContent.Add(new StarredItem { FileName = LocalizedStrings.getString("fool_proof_folder_empty") });
                    StarredList.ItemsSource = statusContent;

                    _pagetitle.ParentFolderID = file.Element("parentfolder").Element("id").Value;
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                }
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
            }
            if(ApplicationBar.IsVisible == false)
                ApplicationBar.IsVisible = true;
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= ir_ApiCompleted;
        }

        #endregion

        #region ProgressBar

        /// <summary>
        /// Creates the progress control and a BackgroundWorker that reports progress and supports
        /// cancellation. Its three handlers run the fake progress loop, push values to _Progress on
        /// the UI thread and hide it when done.
        /// </summary>
        private void Init()
        {
            _Progress = new UcProgressBar();
            
            _BackWorker = new BackgroundWorker();

            // 設定 為 可以回報進度
            _BackWorker.WorkerReportsProgress = true;

            // 設定為 可以中斷
            _BackWorker.WorkerSupportsCancellation = true;

            // 當呼叫 "Backgoundworker.RunWorkerAsync()" 開始背景處理排程時，便會執行的方法。
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);

            // 當呼叫 Backgoundworker.ReportProgress(Int32) 便會觸發此事件
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);

            // 當背景處理作業完成、被取消或引發例外狀況後，將會觸發此事件。
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);
        }

        void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProgressChanged is marshalled through Dispatcher before it touches the progress
            // control.
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }

        void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }

        /// <summary>
        /// Checks for cancellation only once, before the loop starts. In stepped mode the loop adds
        /// 10 and then x++ adds 1, so the values reported are 10, 21, 32 and so on, one second
        /// apart.
        /// </summary>
        void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    for (int x = 0; x < 100; x++)
                    {
                        x = x + 10;
                        _BackWorker.ReportProgress(x);
                        System.Threading.Thread.Sleep(1000);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(1000);
                }
            }
        }

        #endregion

        #region AppBar

        #region Menu Choice

        /// <summary>
        /// Marks the long-pressed item with "1", the same MarkID value that ContextMenu_Opened
        /// treats as starred. IsFolder picks the boolean that tells the server whether the id is a
        /// folder or a file.
        /// </summary>
        protected void MenuAddStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("", 120, 5);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FileID, "1");
            }else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FileID, "1");
            }
            _inforelay.ApiCompleted += Menu_ApiCompleted;
        }

        /// <summary>
        /// Sends the same request as MenuAddStar_click but with an empty mark, which clears the
        /// star.
        /// </summary>
        protected void MenuRemoveStar_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("",150, 5);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, true, mysyncitem.FileID, "");
            }
            else
            {
                _inforelay.FsentrySetEntryMark(_token.TokenString, _token.Id, false, mysyncitem.FileID, "");
            }
            _inforelay.ApiCompleted += Menu_ApiCompleted;
        }

        /// <summary>
        /// Handles the reply to a star change. On success it reloads the current view: the starred
        /// list through OpenFolder when NowFolderID equals OriginalFolderID, otherwise the browsed
        /// folder. Status "2" shows the login failure text; other codes go through InfoRelayError.
        /// </summary>
        private void Menu_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_ApiCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                if (_pagetitle.NowFolderID == _pagetitle.OriginalFolderID)
                {
                    OpenFolder(_NowFolderRoot);
                }
                else
                {
                    OpenFolderBrowse(_NowFolderRoot);
                }
            }
            else
            {
                switch (file.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                    default:
                        MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
                        break;
                }     
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_ApiCompleted;
        }

        /// <summary>
        /// Asks for a share code with the "0" argument. Menu_ShareCompleted then passes the
        /// returned uri and the account id to _comm.ShareEmail.
        /// </summary>
        protected void MenuShare_click(object sender, RoutedEventArgs e)
        {
            _Progress.ShowProgress("",150, 5);

            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, true, mysyncitem.FileID, "0");
            }
            else
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, mysyncitem.FileID, "0");
            }
            _inforelay.ApiCompleted += Menu_ShareCompleted;
        }

        private void Menu_ShareCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_ShareCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                _comm.ShareEmail(_token.Id, file.Element("uri").Value);
            }
            else
            {
                switch (file.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                    default:
                        MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
                        break;
                }
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_ShareCompleted;
        }

        /// <summary>
        /// Holds the second part returned by SplitReName from MenuRename_click until
        /// PopRenameCompleted appends it to the new name.
        /// </summary>
        String renameext = "";

        /// <summary>
        /// The prompt shows only the first part of SplitReName's result, so the user edits that
        /// part while the second part is kept unchanged.
        /// </summary>
        protected void MenuRename_click(object sender, RoutedEventArgs e)            //更改檔名或資料夾
        {
            String[] newname = _comm.SplitReName(mysyncitem.FileName); 

            var RenamePrompt = new InputPrompt
            {
                Message = LocalizedStrings.getString("box_msg_rename_folder"),
                Value = newname[0], 
                IsCancelVisible = true
            };
            RenamePrompt.Completed += PopRenameCompleted;
            RenamePrompt.Show();
            renameext = newname[1];
        }

        /// <summary>
        /// A null result returns without any request. An empty name and a name for which
        /// _verification.IsSpac returns true each show a message instead. Only other names reach
        /// the server, with renameext appended.
        /// </summary>
        void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            if (e.Result == null)
                return;
            else
            {
                String NewFolderName = e.Result;
                if (NewFolderName != "")
                {
                    if (!_verification.IsSpac(NewFolderName))
                    {
                        _Progress.ShowProgress("", 150, 5);
                        if (mysyncitem.IsFolder)             //如果是資料夾
                        {
                            _inforelay.FolderRename(_token.TokenString, _token.Id, mysyncitem.FileID, NewFolderName + renameext);
                            _inforelay.ApiCompleted += RenameFileFolder_ApiCompleted;

                        }
                        else
                        {
                            _inforelay.FileRename(_token.TokenString, _token.Id, mysyncitem.FileID, NewFolderName + renameext);
                            _inforelay.ApiCompleted += RenameFileFolder_ApiCompleted;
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
        /// On success it reloads through OpenFolder. That call reaches the starred query or
        /// OpenFolderBrowse depending on _NowFolderRoot, so either view is refreshed.
        /// </summary>
        private void RenameFileFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
            }
            _inforelay.ApiCompleted -= RenameFileFolder_ApiCompleted;
            _Progress.HideProgress();
        }

        /// <summary>
        /// Asks for confirmation with the item name formatted into the prompt. Only OK sends
        /// FileRemove or FolderRemove, depending on IsFolder.
        /// </summary>
        protected void MenuDelete_click(object sender, RoutedEventArgs e)            //刪除檔案或資料夾
        {
            MessageBoxResult Result = MessageBox.Show(LocalizedStrings.getString("long_click_delete") + "\n" + String.Format(LocalizedStrings.getString("dialog_delete_confirm"), this.mysyncitem.FileName), "BRIVERIA WebStorage", MessageBoxButton.OKCancel);

            if (Result == MessageBoxResult.OK)
            {
                _Progress.ShowProgress("", 150, 5);
                if (!mysyncitem.IsFolder)
                {
                    _inforelay.FileRemove(_token.TokenString, _token.Id, mysyncitem.FileID);
                    _inforelay.ApiCompleted += Menu_DeleteCompleted;
                }
                else
                {
                    _inforelay.FolderRemove(_token.TokenString, _token.Id, mysyncitem.FileID);
                    _inforelay.ApiCompleted += Menu_DeleteCompleted;
                }
            }
        }

        /// <summary>
        /// Same flow as the rename reply: success reloads the current view through OpenFolder, and
        /// failure shows the InfoRelayError text.
        /// </summary>
        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_DeleteCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                OpenFolder(_NowFolderRoot);
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_DeleteCompleted;
        }

        /// <summary>
        /// Sends the same share-code request as MenuShare_click. Its completion shows the returned
        /// sharecode in a message box instead of composing an email.
        /// </summary>
        protected void MenuGetShareCode_click(object sender, RoutedEventArgs e)      //取得ShareCode
        {
            _Progress.ShowProgress("", 150, 5);
            if (mysyncitem.IsFolder)
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, true, mysyncitem.FileID, "0");
            }
            else
            {
                _inforelay.FsentryGetSharecode(_token.TokenString, _token.Id, false, mysyncitem.FileID, "0");
            }
            _inforelay.ApiCompleted += Menu_SharecodeCompleted;
        }

        private void Menu_SharecodeCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                _inforelay.ApiCompleted -= Menu_SharecodeCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                MessageBox.Show(String.Format(LocalizedStrings.getString("boxmsg_get_share_code"), file.Element("sharecode").Value));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(file.Element("status").Value));
            }
            _Progress.HideProgress();
            _inforelay.ApiCompleted -= Menu_SharecodeCompleted;
        }

        #endregion

        /// <summary>
        /// Shows progress and reloads whichever view _NowFolderRoot points at.
        /// </summary>
        protected void appbntrefresh_click(object sender, EventArgs e)              //重新整理
        {
            _Progress.ShowProgress("", 150, 5);

            OpenFolder(_NowFolderRoot); 
        }

        protected void appbntresearch_click(object sender, EventArgs e)             //進入搜尋頁
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }

        protected void appbntsetting_click(object sender, EventArgs e)              //進入設定頁
        {
            NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));


        }


        #endregion

        #region API

        /// <summary>
        /// Holds the folder items from the first star query until the file query completes and
        /// decides whether to show them.
        /// </summary>
        IEnumerable _Enumerable;
        /// <summary>
        /// First half of loading the starred view. On success it stores the folder entries and
        /// chains OpenFile for the file entries. On failure the code is mapped by ServiceGateway,
        /// progress is hidden and no file query follows.
        /// </summary>
        private void SSFolder_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)         //資料夾部分
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                var entry = from c in document.Descendants()
                            where c.Name == "entry"
                            select c;

                _Enumerable = getfolder.LoadDataFolder(entry);
                    
                // The argument is not used by OpenFile's request; it always runs the FILE star
                // query.
                OpenFile("");               //呼叫搜尋檔案部份               
            }
            else
            {
                MessageBox.Show(_error.ServiceGateway(file.Element("status").Value));
                _Progress.HideProgress();
            }
        }

        /// <summary>
        /// Second half of loading the starred view. If the file query returns entries, the list
        /// shows those file items and the stored folders are not shown. If there are no files but
        /// there are folders, the folders are shown. If there is neither, the placeholder row is
        /// shown.
        /// </summary>
        private void SSFile_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)         //檔案資料部分
        {
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                ApplicationBar.IsVisible = true;
                _Progress.HideProgress();
                _searchserver.ApiCompleted -= SSFile_ApiCompleted;
                return;
            }
            XDocument document = XDocument.Parse(e.Result);
            XElement file = document.Root;

            if (file.Element("status").Value == "0")
            {
                var entry = from c in document.Descendants()
                            where c.Name == "entry"
                            select c;

                int folderCount = 0; 
                // _Enumerable is a plain IEnumerable with no Count, so it is enumerated to count
                // the folders.
                foreach (var value in _Enumerable) { folderCount++; }

                if (entry.Count() != 0)             //判斷是否有資料
                {
                    // At the top of the starred view there is no parent folder, so the title
                    // navigation gets an empty id.
                    _pagetitle.ParentFolderID = "";
                    _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);

                    StarredList.ItemsSource = getfolder.LoadDataFile(entry);

                }
                else                                    //如果檔案總管沒有資料夾
                {
                    if(folderCount != 0)
                    {
                        StarredList.ItemsSource = _Enumerable;
                        _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                    }
                    else
                    {
                        List<StarredItem> statusContent = new List<StarredItem>();
                        statusContent.Add(new StarredItem { FileName = LocalizedStrings.getString("fool_proof_folder_empty") });
                        StarredList.ItemsSource = statusContent;
                        _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                    }

                }
            }
            else
            {
                MessageBox.Show(_error.SearchServer(file.Element("status").Value));
            }
            _Progress.HideProgress();
            ApplicationBar.IsVisible = true;
            _searchserver.ApiCompleted -= SSFile_ApiCompleted;
        }

        #endregion

        #region Function

        /// <summary>
        /// An empty string or "0" starts the two-step star query with the "20" and "0" arguments as
        /// written. Any other id is handed to OpenFolderBrowse, so callers can refresh either view
        /// through this one method.
        /// </summary>
        private void OpenFolder(String Folder)                  //"0"為星號清單，其他為資料夾ID
        {
            if (Folder != "" && Folder != "0")
            {
                OpenFolderBrowse(Folder);
                return;
            }
            _searchserver = new SearchServer("https://" + _token.Searchserver);
            _searchserver.ApiCompleted += SSFolder_ApiCompleted;
            _searchserver.starQuery(_token.TokenString, _token.Id, "20", "0", FullTextSqlQueryStarRequest.KIND.FOLDER);
            _NowFolderRoot = Folder;
        }

        /// <summary>
        /// Runs the FILE kind of the star query, and its reply goes to SSFile_ApiCompleted.
        /// </summary>
        private void OpenFile(String FileID)
        {
            _searchserver = new SearchServer("https://" + _token.Searchserver);
            _searchserver.ApiCompleted += SSFile_ApiCompleted;
            _searchserver.starQuery(_token.TokenString, _token.Id, "20", "0", FullTextSqlQueryStarRequest.KIND.FILE);
        }

        #endregion

        #region OnKey

        /// <summary>
        /// An open context menu is closed first, and that back press goes no further. Otherwise it
        /// pops a title and checks how many remain. One reloads the starred list, more than one
        /// browses _ParentFolder, and in both cases the back press is cancelled. Zero lets the
        /// navigation leave the page.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)         //回上一頁
        {
            if (_menu.IsOpen)
            {
                _menu.IsOpen = false;
                e.Cancel = true;
                return;
            }

            _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.POP);

            _Progress.ShowProgress("", 30, 5);

            if (_pagetitle.PageTitlestack.Count() != 0)                             //判斷是不是只有兩層，中間沒有隔資料夾，開啟上一層
            {
                if (_pagetitle.PageTitlestack.Count() == 1)
                {
                    OpenFolder("0");
                }
                else
                    OpenFolderBrowse(_ParentFolder);

                e.Cancel = true;
            }
            else                                                                    //關閉程式
            {
                _Progress.HideProgress();
            }

        }

        #endregion

        #region Ps

        /// <summary>
        /// Routes a tapped item by type, tested in this order: folder browse, music player, photo
        /// viewer, video player, document in the browser task, unsupported message. The placeholder
        /// row is skipped.
        /// </summary>
        private void StarredList_SelectionChanged(object sender, SelectionChangedEventArgs e)        //檔案清單項目選取後發生的事件
        {
            // Resetting SelectedIndex at the end raises this event again with index -1, and this
            // return ignores that second call.
            if (StarredList.SelectedIndex == -1)
                return;

            StarredItem selectedItem = e.AddedItems[0] as StarredItem;
            if (selectedItem.TypeStr == null)                                           //空清單的提示列
            {
                StarredList.SelectedIndex = -1;
                return;
            }
            _NowFolderRootName = selectedItem.FileName;

            if (selectedItem.TypeStr.ToUpper().Equals("FOLDER"))
            {
                _Progress.ShowProgress("Loading", 30, 5);

                // The folder name is pushed before browsing, so the back key can pop it and go
                // back up.
                _pagetitle.GetNowTitle(selectedItem.FileName, PageTitleNavigation.PAGEEVENT.PUSH);
                OpenFolderBrowse(selectedItem.FileID);
            }
            else if (musictype.Contains(selectedItem.TypeStr.ToUpper()))                //如果是支援的音樂格式
            {
                // The playback URL joins the token's Webrelay host, the token string and the
                // item's FileID. The video and document branches build the same URL.
                String PlayURL = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + selectedItem.FileID + "&pv=1";
                MediaPlayerLauncher mlaunch = new MediaPlayerLauncher();

                mlaunch.Media = new Uri(PlayURL, UriKind.Absolute);
                mlaunch.Location = MediaLocationType.Data;
                mlaunch.Controls = MediaPlaybackControls.All;

                mlaunch.Show();
            }
            else if (imagetype.Contains(selectedItem.TypeStr.ToUpper()))                //如果是支援的影像格式
            {
                NavigationService.Navigate(new Uri("/Views/FunctionView/PhotoViewer.xaml", UriKind.Relative));
            }
            else if (vediotype.Contains(selectedItem.TypeStr.ToUpper()))                //如果是支援的視訊格式
            {
                String PlayURL = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + selectedItem.FileID + "&pv=1";
                MediaPlayerLauncher mlaunch = new MediaPlayerLauncher();

                mlaunch.Media = new Uri(PlayURL, UriKind.Absolute);
                mlaunch.Location = MediaLocationType.Data;
                mlaunch.Controls = MediaPlaybackControls.All;

                mlaunch.Show();
            }
            else if (filetype.Contains(selectedItem.TypeStr.ToUpper()))                 //如果是支援的文件格式
            {
                String PlayURL = "https://" + _token.Webrelay + "/webrelay/directdownload/" + _token.TokenString + "/?dis=79121237&fi=" + selectedItem.FileID + "&pv=1";
                WebBrowserTask webBrowserTask = new WebBrowserTask();
                webBrowserTask.Uri = new Uri(PlayURL, UriKind.Absolute);
                webBrowserTask.Show();
            }
            else
            {
                MessageBox.Show(LocalizedStrings.getString("Msg_file_type_not_support"));                  //檔案類型不支援
            }

            // State is written for every real item selected, even an unsupported type. Each key is
            // removed before Add because Add on a key that already exists throws.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
            }
            PhoneApplicationService.Current.State.Add("NowFolderRoot", this._NowFolderRoot);


            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                PhoneApplicationService.Current.State.Remove("FolderID");
            }
            PhoneApplicationService.Current.State.Add("FolderID", selectedItem.FileID);  //fileID

            // Clearing the selection lets the same item be tapped again and raise
            // SelectionChanged.
            StarredList.SelectedIndex = -1;                                             //清除listBox Select的index
        }

        #endregion


        #region Menu

        double listselectpoint;
        private void StarredList_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            listselectpoint = e.ManipulationOrigin.X;
        }
        /// <summary>
        /// Finds the list item the menu belongs to and stores it as mysyncitem. It then relabels
        /// the first menu entry as remove star when MarkID is "1" and as add star otherwise.
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {

            ListBoxItem current = StarredList.ItemContainerGenerator.ContainerFromItem((sender as ContextMenu).DataContext) as ListBoxItem;

            _menu = (ContextMenu)sender;
            _menu.IsOpen = true;

            mysyncitem = current.DataContext as StarredItem;

            MenuItem menuitemStar = _menu.Items[0] as MenuItem;
            _menu.IsOpen = true;

            if (mysyncitem.MarkID == "1")
            {
                if (menuitemStar != null)
                {
                    // Both handlers are detached before one is attached, so reopening the menu
                    // leaves exactly one Click handler. Removing a handler that is not attached
                    // does nothing.
                    menuitemStar.Click -= MenuRemoveStar_click;
                    menuitemStar.Click -= MenuAddStar_click;
                }
                menuitemStar.Header = LocalizedStrings.getString("long_click_remove_star");
                menuitemStar.Click += MenuRemoveStar_click;
            }
            else
            {
                if (menuitemStar != null)
                {
                    menuitemStar.Click -= MenuAddStar_click;
                    menuitemStar.Click -= MenuRemoveStar_click;
                }
                menuitemStar.Header = LocalizedStrings.getString("long_click_add_star");
                menuitemStar.Click += MenuAddStar_click;
            }

        }

        /// <summary>
        /// Keeps _menu.IsOpen in step, so the next back press is not taken up closing a menu that
        /// is already closed.
        /// </summary>
        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            _menu.IsOpen = false;
        }
        #endregion
    }
}
