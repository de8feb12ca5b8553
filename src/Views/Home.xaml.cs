/*
 * Start page that sends taps on its tiles and app bar buttons to other pages by relative URI. On
 * arrival it clears the shared "NowFolderRoot" state, so later pages start at the root folder. The
 * back key asks the user before exiting the app.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;


namespace FenbeTec.Views
{
    public partial class Home : PhoneApplicationPage
    {
        public Home()
        {
            // Labels the two app bar buttons, search first and then settings, from localized
            // strings.
            InitializeComponent();

            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_search_btn");

            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = FenbeTec.Res.LocalizedStrings.getString("app_bar_setting_btn");

            // The Loaded handler does nothing.
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 我的同步目录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnMySyncFolder_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Each tap handler below navigates to a fixed relative page URI, with no parameters.
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem1/MySyncFolder.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 备份数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnBackUpData_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem1/BackedUpDataPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 我的收藏
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnMyCollection_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem1/MyCollectionPage.xaml", UriKind.Relative));
        }


        /// <summary>
        /// 星号标记
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnTagStar_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem2/StarredPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 最近档案HomePageItem3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnRecentChanges_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem3/RecentFile.xaml", UriKind.Relative));
        }

        private void OnAttrMusic_Item_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem3/RecentMusic.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 档案分享
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMyShares_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem4/MyShares.xaml", UriKind.Relative));

        }

        private void OnAttrPhoto_Item_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            NavigationService.Navigate(new Uri("/Views/FunctionView/HomePageItem3/RecentPhoto.xaml", UriKind.Relative));
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // MicrophonePage and other pages read this key, so removing it makes them fall back to
            // the root folder.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
                PhoneApplicationService.Current.State.Remove("NowFolderRoot");
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Any exception from the dialog or the exit is swallowed, leaving e.Cancel as it was.
            try
            {
                // The "^^" markers in the localized text are turned into line breaks.
                var messageBoxResult = MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("Home_back_isExit").Replace("^^", "\r\n"), "", MessageBoxButton.OKCancel);
                if (messageBoxResult == MessageBoxResult.OK)
                {
                    // OK exits through XNA's Game.Exit; Cancel sets e.Cancel so the page stays
                    // open.
                    Microsoft.Xna.Framework.Game g = new Microsoft.Xna.Framework.Game();
                    g.Exit();
                }
                else if (messageBoxResult == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
            }
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Opens the settings page.
            NavigationService.Navigate(new Uri("/Views/Settings.xaml", UriKind.Relative));
        }

        private void App_search_Click(object sender, EventArgs e)
        {
            // Opens the search page.
            NavigationService.Navigate(new Uri("/Views/FunctionView/SearchPage.xaml", UriKind.Relative));
        }
    }
}
