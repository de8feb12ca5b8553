/*
 * Code-behind for the settings page: it loads the settings view model when the page appears and
 * offers an exit, a back key and a support email link. Exiting first overwrites the stored token
 * in UserInfo.xml with a new Token and then closes the app through the XNA Game.Exit call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using FenbeTec.Model;
using FenbeTec.ViewModels;
using FenbeTec.Res;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.ComponentModel;
using FenbeTec.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Phone.Shell;

namespace FenbeTec.Views
{
    /// <summary>
    /// 系統設定
    /// </summary>
    public partial class Settings : PhoneApplicationPage
    {
        /// <summary>
        /// Shared by the handlers below to write the token file in isolated storage.
        /// </summary>
        private IsolatedStorageManage _isolate = new IsolatedStorageManage();

        public Settings()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(Settings_Loaded);
            
        }

        private void Settings_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is declared as a page resource under the key "settings", so it can be
            // loaded only after the page's resources exist, which is why this runs on Loaded.
            SettingsViewModel model = this.Resources["settings"] as SettingsViewModel;
            model.LoadData();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The localized text uses "^^" as a line-break marker, turned here into CRLF.
            var result = MessageBox.Show(LocalizedStrings.getString("Home_isExit").Replace("^^", "\r\n"), "", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {
                Token t = new Token();
                // Writing a freshly built Token over UserInfo.xml replaces the saved sign-in data
                // before the app closes.
                _isolate.SetTokenIsolatedStorage("UserInfo.xml", t);

                Game game = new Game();
                game.Exit();
            }
        }

      
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Goes back explicitly and then cancels the default handling, so only one back
            // navigation happens.
            this.NavigationService.GoBack();
            e.Cancel = true;
        }




        private void HyperlinkButton_Click(object sender, RoutedEventArgs e)
        {
            EmailComposeTask emailComposeTask = new EmailComposeTask();
            string body = LocalizedStrings.getString("share_mailbody").Replace("^^","\n");
            emailComposeTask.To = "support@mailbox.example";
            // The localized subject is a format string whose placeholder receives the user ID
            // shown on the page.
            emailComposeTask.Subject = String.Format(LocalizedStrings.getString("support_mail_title"), UserId.Text);
            emailComposeTask.Body = body;
            emailComposeTask.Show();
        }


 
    }
}
