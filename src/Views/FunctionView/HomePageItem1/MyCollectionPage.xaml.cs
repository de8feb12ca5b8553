/*
 * Browses the user's collection one folder at a time, starting at the root "0". Each OpenFolder
 * call sends an InfoRelay FolderBrowse request, and its completion handler fills the list and
 * records the parent folder. Tapping a folder pushes its title and opens it. Back pops a title and
 * reopens the parent until the root is reached, then lets the page close. The PageTitleNavigation
 * from the page resources holds the current and parent folder IDs that these steps share.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Com.Webstorage.Api;
using Com.Webstorage.Api.Http;
using FenbeTec.Model;
using FenbeTec.Res;

namespace FenbeTec.Views.FunctionView.HomePageItem1
{
    /// <summary>
    /// 我的收藏
    /// </summary>
    public partial class MyCollectionPage : PhoneApplicationPage
    {
        private Token _token;
        private ErrorCode _error = new ErrorCode();
        private BackUpDataViewModel getfolder = new BackUpDataViewModel();
        private PageTitleNavigation _pagetitle;

        public MyCollectionPage()
        {
            InitializeComponent();
            _token = (Application.Current as App).App_Token;
            _pagetitle = Resources["PageTitleNavigation"] as PageTitleNavigation;
            _pagetitle.GetNowTitle(LocalizedStrings.getString("Space_MyCollection"), PageTitleNavigation.PAGEEVENT.PUSH);
            OpenFolder("0");
        }

        private void OpenFolder(string Folder)
        {
            InfoRelay ir = new InfoRelay("https://" + _token.Inforelay);
            ir.ApiCompleted += new BaseApi.ApiCompletedHandler(ir_ApiCompleted);
            ir.FolderBrowse(_token.TokenString, _token.Id, Folder, 1, (Application.Current as App).App_SettingFileSort, 1);
            // NowFolderID is set when the request is sent, not when the reply comes, so Back
            // already sees the folder being loaded.
            _pagetitle.NowFolderID = Folder;
        }

        void ir_ApiCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a transport error only a message is shown; the list and the parent ID keep their
            // earlier values.
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }
            XElement root = XDocument.Parse(e.Result).Root;
            // Status "0" means success; any other code is turned into a message by
            // ErrorCode.InfoRelayError.
            if (root.Element("status").Value == "0")
            {
                _pagetitle.ParentFolderID = root.Element("parentfolder").Element("id").Value;
                _pagetitle.GetNowTitle("", PageTitleNavigation.PAGEEVENT.PEEK);
                // Only folder and file children of the reply are handed on, so status and
                // parentfolder never become list rows.
                CollectionList.ItemsSource = getfolder.LoadData(root.Elements().Where(c => c.Name == "folder" || c.Name == "file"));
            }
            else
            {
                MessageBox.Show(_error.InfoRelayError(root.Element("status").Value));
            }
        }

        private void CollectionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex back to -1 at the end raises this handler again; this early
            // return ignores that second call, and the reset lets the same row be tapped twice in
            // a row.
            if (CollectionList.SelectedIndex == -1)
                return;
            SpaceListItem item = e.AddedItems[0] as SpaceListItem;
            // Tapping a file does nothing here beyond clearing the selection.
            if (item.IsFolder)
            {
                _pagetitle.GetNowTitle(item.FolderName, PageTitleNavigation.PAGEEVENT.PUSH);
                OpenFolder(item.FolderID);
            }
            CollectionList.SelectedIndex = -1;
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (_pagetitle.NowFolderID != "0")
            {
                _pagetitle.GetNowTitle(_pagetitle.ParentTitle, PageTitleNavigation.PAGEEVENT.POP);
                OpenFolder(_pagetitle.ParentFolderID);
                // Cancelling keeps the page open while it steps up one folder; at the root the
                // press is left alone and the page closes.
                e.Cancel = true;
            }
        }
    }
}
