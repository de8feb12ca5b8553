/*
 * Lets the user search their storage by keyword and file category, and lists saved searches that
 * can be rerun. The constructor asks InfoRelay to browse folder "-13", and ir_ApiCompleted fills
 * SearchSavedList from the reply's folder and file elements, or with one placeholder item when
 * there are none. A new search or a tap on a saved item writes the keyword, an extension list and,
 * for new searches, a serialized search into PhoneApplicationService state, then opens
 * SearchResultList. A context menu records the pressed item in mysyncitem; MenuDel_Click removes
 * it, and Menu_DeleteCompleted reloads the list through OpenFolder.
 */
using Microsoft.Phone.Controls;
using Com.Webstorage.Api;
using Com.Webstorage.Api.Http;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Phone.Shell;
using System.Windows;
using System.ComponentModel;
using System;
using System.Text;
using FenbeTec.Model;

namespace FenbeTec.Views.FunctionView
{
    public partial class SearchPage : PhoneApplicationPage
    {
        /// <summary>
        /// Each extension list starts with a space so that Button_Click can join several lists and
        /// keep every entry space-separated, e.g. documents plus music gives "... rtf txt mp3 aac".
        /// </summary>
        private const string TP_DOCS = " html htm xml xls ppt doc xlsx pptx docx odt ods odp pdf epub rtf txt";
        private const string TP_IMAGE = " jpg gif png jpeg bmp";
        private const string TP_VIDEO = " avi mp4 mpeg mpg m4v mov mkv vob vcd svcd rm rmvb divx wmv 3gp 3gpp flv";
        private const string TP_MUSIC = " mp3 aac";
        #region "variable"
        /// <summary>
        /// Replaced in the constructor by the application's shared token, which supplies the
        /// InfoRelay host, token string and id for every request here.
        /// </summary>
        private FenbeTec.Model.Token _token = new FenbeTec.Model.Token();
        private InfoRelay _inforelay;
        /// <summary>
        /// Set by ContextMenu_Opened to the item whose menu was opened; MenuDel_Click reads it, so
        /// a delete depends on a menu having opened first.
        /// </summary>
        private SpaceListItem mysyncitem;
        /// <summary>
        /// Turns the browse reply's folder and file elements into list items in ir_ApiCompleted.
        /// </summary>
        private SearchViewModel getfolder = new SearchViewModel();
        private ErrorCode _error = new ErrorCode();
        private Verification _verification = new Verification();
        private SearchViewModel _searchviewmodel;
        #endregion
        #region ProgressBar
        private UcProgressBar _Progress;
        private BackgroundWorker _BackWorker;

        /// <summary>
        /// When true, DoWork just sleeps one second instead of reporting stepped progress.
        /// </summary>
        bool gIsIndeterminate;
        /// <summary>
        /// Creates the progress control and the worker and wires its events; WorkerReportsProgress
        /// must be true or the ReportProgress calls in DoWork would throw.
        /// </summary>
        private void Init()
        {
            _Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker();
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
        }
        void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Progress updates are sent to the UI dispatcher before touching the progress control,
            // and the application bar is hidden while progress is shown.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
                ApplicationBar.IsVisible = false;
            });
        }

        void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    for (int i = 0; i < 100; i++)
                    {
                        // Because the body also adds 10 to i, reported values rise by 11 per pass:
                        // 10, 21, 32 and so on, with a one-second pause after each report.
                        i += 10;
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
        #endregion
        private ContextMenu menu;
        public SearchPage()
        {
            InitializeComponent();
            Init();
            if (NavigationService != null)
            {
                NavigationService.CanGoBack.ToString();
            }

            // Must come before the InfoRelay is created, since the host name is read from this
            // token.
            _token = (App.Current as App).App_Token;
            menu = new ContextMenu();
            menu.IsOpen = false;
            _inforelay = new InfoRelay("https://" + _token.Inforelay);
            // Subscribed before FolderBrowse so that the reply to the initial browse reaches
            // ir_ApiCompleted.
            _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            _inforelay.FolderBrowse(_token.TokenString, _token.Id, "-13", 1, (App.Current as App).App_SettingFileSort, 1);
            Loaded += new RoutedEventHandler(MainPage_Loaded);

        }
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Navigates back explicitly and cancels the default back handling.
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            NavigationService.GoBack();
            e.Cancel = true;
        }

        /// <summary>
        /// A status of "0" means success; every other status is turned into a message by
        /// InfoRelayError. Only ArgumentNullException is caught, e.g. when a null result reaches
        /// XDocument.Parse. The handler detaches itself at the end, in both cases, so the later
        /// delete replies on _inforelay do not also run it.
        /// </summary>
        private void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            try
            {
                XDocument xml = XDocument.Parse(e.Result);
                XElement root = xml.Root;
                if (root.Element("status").Value == "0")
                {
                    // Takes every folder or file element at any depth, not just direct children of
                    // the root.
                    IEnumerable<XElement> foldersList = from c in xml.Descendants()
                                                        where c.Name == "folder" || c.Name == "file"
                                                        select c;
                    if (foldersList.Count() != 0)
                    {
                        SearchSavedList.ItemsSource = getfolder.SearchSavedLoadData(foldersList);


                    }
                    else
                    {
                        List<SpaceListItem> currentList = new List<SpaceListItem>();
                        // The placeholder only has FolderName set here;
                        // SearchSavedList_SelectionChanged ignores items whose FolderID is null.
                        currentList.Add(new SpaceListItem() { FolderName = FenbeTec.Res.LocalizedStrings.getString("fool_proof_folder_empty") });
                        SearchSavedList.ItemsSource = currentList;
                    }



                }
                else
                {
                    MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));


                }


            }
            catch (ArgumentNullException)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
            }
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
        }

        /// <summary>
        /// Builds the serialized search stored under "SearchSaveStr", with the category codes from
        /// getCheckedResult as Choice and the typed keyword as Name.
        /// </summary>
        private string getSearchString()
        {
            FenbeTec.Handler.Search searchItem = new FenbeTec.Handler.Search();
            searchItem.Srhopt = "0";
            searchItem.Srhopt = "1";
            // The casts assume each checkbox has a non-null IsChecked.
            searchItem.Choice = getCheckedResult((bool)chkpic.IsChecked, (bool)chkdoc.IsChecked, (bool)chkvideo.IsChecked, (bool)chkmusic.IsChecked);
            searchItem.Name = txtsearchstr.Text;
            searchItem.Mark = "";
            return searchItem.ToString();
        }
        /// <summary>
        /// Appends codes in a fixed order (picture 1, document 0, music 3, video 2), each followed
        /// by a comma, then drops the last comma. Pictures plus music gives "1,3"; with nothing
        /// checked the result is empty. The append order differs from the parameter order.
        /// </summary>
        private string getCheckedResult(bool isPic, bool isDoc, bool isMov, bool isMusic)
        {
            StringBuilder resultStr = new StringBuilder();
            if (isPic)
            {
                resultStr.Append("1").Append(",");
            }
            if (isDoc)
            {
                resultStr.Append("0").Append(",");
            }
            if (isMusic)
            {
                resultStr.Append("3").Append(",");
            }
            if (isMov)
            {
                resultStr.Append("2").Append(",");
            }
            if (resultStr.Length > 0)
            {
                resultStr.Remove(resultStr.Length - 1, 1);
            }
            return resultStr.ToString();
        }



        /// <summary>
        /// Asks for confirmation using mysyncitem's name, then sends FileRemove or FolderRemove
        /// according to IsFolder and listens for the reply on the same _inforelay the constructor
        /// used.
        /// </summary>
        private void MenuDel_Click(object sender, RoutedEventArgs e)
        {

            MessageBoxResult selection = MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("long_click_delete") + "\n" + string.Format(FenbeTec.Res.LocalizedStrings.getString("dialog_delete_confirm"), mysyncitem.FolderName), "BRIVERIA WebStorage", MessageBoxButton.OKCancel);
            if (selection == MessageBoxResult.OK)
            {
                if (mysyncitem.IsFolder == false)
                {
                    _inforelay.FileRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                }
                else
                {
                    _inforelay.FolderRemove(_token.TokenString, _token.Id, mysyncitem.FolderID);
                    _inforelay.ApiCompleted += new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                }



            }
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // Finds the ListBoxItem holding the menu's data item and takes its DataContext as the
            // item to act on.
            var result = SearchSavedList.ItemContainerGenerator.ContainerFromItem((sender as ContextMenu).DataContext) as System.Windows.Controls.ListBoxItem;
            menu = (ContextMenu)sender;
            menu.IsOpen = true;
            mysyncitem = result.DataContext as SpaceListItem;
            menu.IsOpen = true;
        }
        private void contexmenu_Closed(object sender, RoutedEventArgs e)
        {
            menu.IsOpen = false;
        }
        private void Menu_DeleteCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Detaches before returning on a transport error so that this handler does not run for
            // a later request on _inforelay.
            if (e.Error != null)
            {
                _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XDocument xml = XDocument.Parse(e.Result);
            XElement root = xml.Root;

            // Success reloads the list; among failures only status "2" shows a message.
            if (root.Element("status").Value == "0")
            {
                OpenFolder();
            }
            else
            {
                switch (root.Element("status").Value)
                {
                    case "2":
                        MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("Login_AuthIdFail"));
                        break;
                }

            }
            _inforelay.ApiCompleted -= new BaseApi.ApiCompletedHandler(Menu_DeleteCompleted);
        }
        /// <summary>
        /// Repeats the constructor's browse on a new InfoRelay instance and refills the list
        /// through ir_ApiCompleted.
        /// </summary>
        private void OpenFolder()
        {
            InfoRelay ir = new InfoRelay("https://" + _token.Inforelay);
            ir.ApiCompleted += new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            ir.FolderBrowse(_token.TokenString, _token.Id, "-13", 1, (App.Current as App).App_SettingFileSort, 1);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An empty keyword and a keyword rejected by IsSpac each get a message; otherwise the
            // result page is requested and its three state keys are written later in this same
            // handler.
            if (txtsearchstr.Text != "")
            {
                if (!_verification.IsSpac(txtsearchstr.Text))
                {
                    NavigationService.Navigate(new Uri("/Views/FunctionView/SearchResultList.xaml", UriKind.Relative));

                    // Removing first is needed because adding an existing key to the state
                    // dictionary throws.
                    if (PhoneApplicationService.Current.State.ContainsKey("SearchText"))
                    {
                        PhoneApplicationService.Current.State.Remove("SearchText");
                    }

                    PhoneApplicationService.Current.State.Add("SearchText", txtsearchstr.Text);
                    // Extensions are added in the order documents, music, images, video; with no
                    // box checked an empty string is stored as SearchType.
                    string exts = "";
                    if ((bool)chkdoc.IsChecked)
                    {
                        exts += TP_DOCS;
                    }
                    if ((bool)chkmusic.IsChecked)
                    {
                        exts += TP_MUSIC;
                    }
                    if ((bool)chkpic.IsChecked)
                    {
                        exts += TP_IMAGE;
                    }
                    if ((bool)chkvideo.IsChecked)
                    {
                        exts += TP_VIDEO;
                    }
                    if (PhoneApplicationService.Current.State.ContainsKey("SearchType"))
                    {
                        PhoneApplicationService.Current.State.Remove("SearchType");
                    }
                    PhoneApplicationService.Current.State.Add("SearchType", exts);

                    if (PhoneApplicationService.Current.State.ContainsKey("SearchSaveStr"))
                    {
                        PhoneApplicationService.Current.State.Remove("SearchSaveStr");
                    }
                    PhoneApplicationService.Current.State.Add("SearchSaveStr", getSearchString());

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
        /// The SelectedIndex check short-circuits, so AddedItems[0] is not read when the selection
        /// is cleared. A saved item's TypeStr is parsed by SavedSearchEntity, whose Ext becomes
        /// SearchType, and its FolderName becomes the search text.
        /// </summary>
        private void SearchSavedList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (SearchSavedList.SelectedIndex != -1 && (e.AddedItems[0] as SpaceListItem).FolderID != null)
            {
                SpaceListItem chooseItem = e.AddedItems[0] as SpaceListItem;
                Com.Webstorage.Api.Helper.Entity.SavedSearchEntity entity = new Com.Webstorage.Api.Helper.Entity.SavedSearchEntity(chooseItem.TypeStr);
                if (PhoneApplicationService.Current.State.ContainsKey("SearchType"))
                {
                    PhoneApplicationService.Current.State.Remove("SearchType");
                }
                PhoneApplicationService.Current.State.Add("SearchType", entity.Ext);

                if (PhoneApplicationService.Current.State.ContainsKey("SearchText"))
                {
                    PhoneApplicationService.Current.State.Remove("SearchText");
                }
                PhoneApplicationService.Current.State.Add("SearchText", chooseItem.FolderName);
                NavigationService.Navigate(new Uri("/Views/FunctionView/SearchResultList.xaml", UriKind.Relative));
                // Clearing the selection lets the same item be tapped again; the change it raises
                // re-enters this handler and is stopped by the -1 check.
                SearchSavedList.SelectedIndex = -1;
            }
        }

    }
}
