/*
 * Drives the account sign-up page: two click handlers collect an ID and a password, and they send
 * a registration request through the ServicePortal API. sp_ApiCompleted then reads the numeric
 * status from the XML reply and turns it into a message or a move to the login page. The shared
 * UcProgressBar is shown before each request and hidden when the reply arrives. A BackgroundWorker
 * is also set up to feed that progress bar from a background thread. The back key plays a
 * slide-out animation before going to the new-entry page.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Linq;
using FenbeTec.Model;
using FenbeTec.Helpers;
using System.Security.Cryptography;
using FenbeTec.Res;
using System.ComponentModel;
using System.Threading;
using FenbeTec;
using MessageBox = System.Windows.MessageBox;
using WatermarkedTextBoxControl;


namespace FenbeTec.Views
{
    public partial class Register : PhoneApplicationPage
    {
        /// <summary>
        /// Kept as a field so HandleCompleted can detach itself from this same transition's
        /// Completed event.
        /// </summary>
        private Microsoft.Phone.Controls.ITransition transition;
        /// <summary>
        /// Target page for HandleCompleted; OnBackKeyPress must set it before the transition
        /// starts.
        /// </summary>
        private string Url = "";
        private UcProgressBar _Progress;
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// Chooses the DoWork branch: false gives stepped progress reports, true gives one plain
        /// one-second wait.
        /// </summary>
        private bool gIsIndeterminate = false;
        /// <summary>
        /// Must run before any click handler, because they all use _Progress, and the worker's
        /// three events are wired up here once.
        /// </summary>
        private void Init()
        {
            _Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker() { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gBackWorker_RunWorkerCompleted);
        }

        /// <summary>
        /// Raised with the percentage from ReportProgress; the update is queued on the page
        /// dispatcher so the progress bar is only touched on the UI thread.
        /// </summary>
        void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }

        void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });

        }

        /// <summary>
        /// Runs on a worker thread. Cancellation is checked only once, at entry, so a cancel
        /// request during the loop does not stop it early.
        /// </summary>
        void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    // Both ++i and i += 10 advance i, so each pass moves it by 11: it reports 10,
                    // 21, 32 and so on, about one second apart.
                    for (int i = 0; i < 100; ++i)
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
        public Register()
        {
            InitializeComponent();
            Init();

            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = LocalizedStrings.getString("complete_btn");
        }

        protected void CheckBnt_Click(object sender, EventArgs e)
        {

            try
            {

                // RegAuthMethod reports its outcome through the ref flag, so isvalid starts false
                // and the request is sent only if the method sets it to true.
                Verification verification = new Verification();
                bool isvalid = false;
                verification.RegAuthMethod(Verification.RegAuth.IsEmailFromat, txtId.Text, txtpassword.Text, txtagainpassword.Text, ref isvalid);
                if (isvalid)
                {


                    _Progress.ShowProgress("Loading", 20, 5);

                    Com.Webstorage.Api.ServicePortal api = new Com.Webstorage.Api.ServicePortal("https://sp.portal.example");
                    api.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(sp_ApiCompleted);
                    // The reply arrives later through sp_ApiCompleted; exceptions thrown while
                    // starting the call land in the catch below.
                    api.NewRegister(txtId.Text, txtpassword.Text);


                }
            }
            catch (Exception w)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
            }



        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Asks the user to confirm the ID before any checks run; Cancel leaves the page
            // unchanged.
            MessageBoxResult result = MessageBox.Show(LocalizedStrings.getString("Reg_Confirm") + "\n" + LocalizedStrings.getString("Reg_Confirm_ID") + "" + txtId.Text, "BRIVERIA WebStorage", MessageBoxButton.OKCancel);
            if (result == MessageBoxResult.OK)
            {

                // Checks run in this order: all three fields filled in, then the two passwords
                // match, then the license box ticked, and the first one that fails picks the
                // message.
                if (!string.IsNullOrEmpty(txtId.Text) && !string.IsNullOrEmpty(txtpassword.Text) && !string.IsNullOrEmpty(txtagainpassword.Text))
                {
                    if (txtpassword.Text.Equals(txtagainpassword.Text))
                    {
                        if (Ischeck.IsChecked.Value)
                        {
                            _Progress.ShowProgress("", 20, 5);
                            Com.Webstorage.Api.ServicePortal api = new Com.Webstorage.Api.ServicePortal("https://sp.portal.example");
                            api.ApiCompleted += new Com.Webstorage.Api.BaseApi.ApiCompletedHandler(sp_ApiCompleted);
                            api.NewRegister(txtId.Text, txtpassword.Text);
                        }
                        else
                        {
                            MessageBox.Show(LocalizedStrings.getString("Reg_IsLicense"));
                        }
                    }
                    else
                    {
                        MessageBox.Show(LocalizedStrings.getString("Reg_PassWordError"));
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("Reg_IdPassAgainEmpty"));
                }
            }

        }

        void sp_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            // Hidden first, so the progress bar goes away on every outcome, including a transport
            // error.
            _Progress.HideProgress();
            if (e.Error != null)
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                return;
            }

            XDocument xd = XDocument.Parse(e.Result);
            XElement xe = xd.Root;
            // The explicit string cast yields null when the root has no status element; a null
            // switch value matches no case, so no message is shown.
            string status = (string)xe.Element("status");
            switch (status)
            {
                // Status "0" means success: after the user confirms the sent-email notice, the
                // page moves to the login page. Status "1" and any code not listed below show
                // nothing.
                case "0":
                    MessageBoxResult result = MessageBox.Show(LocalizedStrings.getString("Reg_Confirm_EmailSend"), "BRIVERIA WebStorage", MessageBoxButton.OK);
                    if (result == MessageBoxResult.OK)
                    {
                        NavigationService.Navigate(new Uri("/Views/Login.xaml", UriKind.Relative));
                    }
                    break;
                case "1":
                    break;
                case "213":
                    MessageBox.Show(LocalizedStrings.getString("Reg_UserIdFormatError"));
                    break;
                case "231":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailLengthError"));
                    break;
                case "232":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailFormatError"));
                    break;
                // Codes 232, 233, 234, 255 and 256 all share the same mail-format message.
                case "233":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailFormatError"));
                    break;
                case "234":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailFormatError"));
                    break;
                case "255":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailFormatError"));
                    break;
                case "256":
                    MessageBox.Show(LocalizedStrings.getString("Reg_MailFormatError"));
                    break;
                case "999":
                    MessageBox.Show(LocalizedStrings.getString("Reg_SysError"));
                    break;

            }


        }




        /// <summary>
        /// 當此頁面進入後退行為時
        /// </summary>
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            Url = "/Views/OOBE/NewEntry.xaml";
            var slideTransition = new SlideTransition { Mode = SlideTransitionMode.SlideRightFadeOut };
            // Builds the slide-right fade-out on whatever page the root frame currently shows,
            // which is this page.
            transition = slideTransition.GetTransition((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content);
            transition.Completed += HandleCompleted;
            transition.Begin();
            // Cancelling the default back navigation keeps the page up while the animation plays;
            // HandleCompleted then navigates forward to the new-entry page instead of going back.
            e.Cancel = true;
            base.OnBackKeyPress(e);
        }

        private void HandleCompleted(object sender, EventArgs e)
        {
            NavigationService.Navigate(new Uri(Url, UriKind.Relative));
            transition.Completed -= HandleCompleted;
        }

        private void Ischeck_Checked(object sender, RoutedEventArgs e)
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = true;
        }

        private void Ischeck_Unchecked(object sender, RoutedEventArgs e)
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = false;
        }

    }
}
