/*
 * Code-behind for an entry page that offers sign-in and registration. Constructing the page writes
 * the login marker and stores "1" in Setting.xml through IsolatedStorageManage. Each button, and
 * the back key, starts a slide-out transition and records a destination in Url. HandleCompleted
 * navigates there once the animation finishes. On the back key, the app exits if the login marker
 * exists, and otherwise slides back to the first OOBE page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Controls.Primitives;

namespace FenbeTec.Views
{
    public partial class NewEntry : PhoneApplicationPage
    {
        /// <summary>
        /// Holds the transition currently running so HandleCompleted can detach itself from that
        /// same object.
        /// </summary>
        Microsoft.Phone.Controls.ITransition transition;
        string Url = "";
        /// <summary>
        /// SetSetting opens Setting.xml without truncating. Writing "1" here over an existing file
        /// keeps any longer old content that lies past the new XML.
        /// </summary>
        IsolatedStorageManage _iso = new IsolatedStorageManage();
        public NewEntry()
        {
            InitializeComponent();
            _iso.SetIsLoginFlag("UserLogin.txt");
            _iso.SetSetting("1", "Setting.xml");
        }

        private void SignIn_Click(object sender, RoutedEventArgs e)
        {
            SlideTransition mySlideTransition = new SlideTransition();

          mySlideTransition.Mode = SlideTransitionMode.SlideLeftFadeOut;
          // The transition is built for the page currently shown in the root frame.
          transition = mySlideTransition.GetTransition((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content);
          transition.Completed += new EventHandler(HandleCompleted);
          transition.Begin();
          // Url is assigned after Begin, but HandleCompleted reads it only when the animation
          // finishes, by which point it holds this destination.
          Url = "/Views/Login.xaml";
        }

        private void Register_Click(object sender, RoutedEventArgs e)
        {
            SlideTransition mySlideTransition = new SlideTransition();

            mySlideTransition.Mode = SlideTransitionMode.SlideLeftFadeOut;
            transition = mySlideTransition.GetTransition((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content);
            transition.Completed += new EventHandler(HandleCompleted);
            transition.Begin();
            Url = "/Views/Register.xaml";
        }

        private void HandleCompleted(object sender, System.EventArgs e)
        {
            // Delegates compare equal by target and method, so this new instance removes the
            // handler added earlier. Without the removal, a later transition would run a stale
            // handler too.
            transition.Completed -= new EventHandler(HandleCompleted);
            NavigationService.Navigate(new Uri(Url, UriKind.Relative));
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // An XNA Game instance is created only so its Exit method can end the application.
            Microsoft.Xna.Framework.Game g = new Microsoft.Xna.Framework.Game();

            //如果有登入過 直接退出 沒有進行引導畫面
            if (_iso.GetIsLoginFlag("UserLogin.txt"))
            {
                g.Exit();
                return;
            }
            Url = "/Views/OOBE/OOBEPage1.xaml";
            SlideTransition mySlideTransition = new SlideTransition();
            mySlideTransition.Mode = SlideTransitionMode.SlideRightFadeOut;
            transition = mySlideTransition.GetTransition((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content);
            transition.Completed += new EventHandler(HandleCompleted);
            transition.Begin();
            // Cancelling stops the default back navigation, so the transition can run and
            // HandleCompleted can go to OOBEPage1 instead.
            e.Cancel = true;
            base.OnBackKeyPress(e);
        }
    }
}
