/*
 * Signs the user in through two server calls and then opens the home page. The login button checks
 * both fields, shows the progress overlay and sends a service gateway request to the service
 * portal. The portal reply handler then requests a token from that gateway. The gateway reply
 * handler saves the credentials, token and relay hosts to UserInfo.xml and onto the App object
 * before navigating. A non-zero status in either reply is turned into a message through ErrorCode,
 * and any exception shows the boxmsg_na_server message.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Com.Webstorage.Api;
using System.Xml.Linq;
using FenbeTec.Model;
using System.ComponentModel;
using System.Threading;

namespace FenbeTec.Views
{
    public partial class Login : PhoneApplicationPage
    {
        private ErrorCode _error = new ErrorCode();
        private string _Servicegateway = "";


        private UcProgressBar _Progress;
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// While false, which is its default, DoWork reports stepped progress values instead of
        /// sleeping once.
        /// </summary>
        private bool gIsIndeterminate;

        /// <summary>
        /// Must run before any button press, since CheckBnt_Click and both reply handlers use
        /// _Progress.
        /// </summary>
        private void Init()
        {
            _Progress = new UcProgressBar();
            _BackWorker = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            _BackWorker.DoWork += gBackWorker_DoWork;
            _BackWorker.ProgressChanged += gBackWorker_ProgressChanged;
            _BackWorker.RunWorkerCompleted += gBackWorker_RunWorkerCompleted;
        }

        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Sets the value through the dispatcher so the overlay, a UI element, is updated on
            // the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.ProgressValue = e.ProgressPercentage;
            });
        }

        private void gBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                _Progress.HideProgress();
            });
        }

        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cancellation is checked only once, before the work starts, so a cancel request made
            // during the loop does not stop it.
            if (!_BackWorker.CancellationPending)
            {
                if (gIsIndeterminate)
                {
                    Thread.Sleep(1000);
                }
                else
                {
                    // Each pass adds 10 and then 1, so the loop reports 10, 21, 32, 43, 54, 65,
                    // 76, 87, 98 and 109, sleeping one second after each.
                    for (int i = 0; i < 100; i++)
                    {
                        i = i + 10;
                        _BackWorker.ReportProgress(i);
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        public Login()
        {
            InitializeComponent();
            // Init comes after InitializeComponent. The next line labels the page's first app bar
            // button, which must be an ApplicationBarIconButton for the cast to succeed.
            Init();
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = FenbeTec.Res.LocalizedStrings.getString("complete_btn");
        }

        protected void CheckBnt_Click(object sender, EventArgs e)
        {

            // The id is checked before the password, so when both are empty only the id message is
            // shown.
            if (!string.IsNullOrEmpty(txtId.Text))
            {
                if (!string.IsNullOrEmpty(txtPassword.Password))
                {
                    _Progress.ShowProgress("Loading", 100, 5);
                    ServicePortal sp = new ServicePortal("https://sp.storage.example");
                    // Each press creates a new portal client and handler, so a second press before
                    // a reply starts a second, independent request.
                    sp.ApiCompleted += new BaseApi.ApiCompletedHandler(sp_ApiCompleted);
                    sp.RequestServiceGateway(txtId.Text, txtPassword.Password);
                }
                else
                {
                    MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("Login_Password"));
                }
            }
            else
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("dialog_login_fail_empty_msg"));
            }
 
        }

        void sp_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            try
            {
                XDocument doc = XDocument.Parse(e.Result);
                XElement root = doc.Root;

                // Only status "0" goes on to the gateway step. Any other value is shown through
                // ErrorCode.ServicePortal, and the overlay is hidden.
                if (root.Element("status").Value == "0")
                {
                    // The portal reply gives a bare host, so the scheme is added here.
                    ServiceGateway sgw = new ServiceGateway("https://" + root.Element("servicegateway").Value);
                    sgw.ApiCompleted += new BaseApi.ApiCompletedHandler(sgw_ApiCompleted);
                    sgw.RequestToken(txtId.Text, txtPassword.Password);
                    _Servicegateway = root.Element("servicegateway").Value;
                }
                else
                {
                    MessageBox.Show(_error.ServicePortal(root.Element("status").Value));
                    _Progress.HideProgress();
                }
            }
            catch (Exception)
            {
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
            }
        }

        void sgw_ApiCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            IsolatedStorageManage isom = new IsolatedStorageManage();

            try
            {
                XDocument doc = XDocument.Parse(e.Result);
                XElement root = doc.Root;

                // The credentials are read from the text boxes again, so the saved token holds
                // whatever they contain when the reply arrives.
                if (root.Element("status").Value == "0")
                {
                    Token token = new Token();
                    token.Id = txtId.Text;
                    token.Password = txtPassword.Password;
                    token.TokenString = root.Element("token").Value;
                    token.Inforelay = root.Element("inforelay").Value;
                    token.Webrelay = root.Element("webrelay").Value;
                    token.Searchserver = root.Element("searchserver").Value;
                    token.Servicegateway = _Servicegateway;
                    // Only after UserInfo.xml is written are the token and its string placed on
                    // the App object and the home page opened. If the write fails, a message is
                    // shown and the user stays on this page.
                    if (isom.SetTokenIsolatedStorage("UserInfo.xml", token))
                    {
                        (Application.Current as App).App_TokenString = root.Element("token").Value;
                        (Application.Current as App).App_Token = token;

                        NavigationService.Navigate(new Uri("/Views/Home.xaml", UriKind.Relative));
                    }
                    else
                    {
                        MessageBox.Show("SetIsolateStorage Error");

                    }

                }
                else
                {
                    MessageBox.Show(_error.ServiceGateway(root.Element("status").Value));
                }

                // Hides the overlay on both status branches, success and error.
                _Progress.HideProgress();
            }
            catch (Exception)
            {
                // A reply that is not XML, a missing element or a failure reading e.Result all end
                // up here.
                MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
            }

        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Back always leads to the NewEntry page, and cancelling the event stops the normal
            // back navigation from also running.
            NavigationService.Navigate(new Uri("/Views/OOBE/NewEntry.xaml", UriKind.Relative));
            e.Cancel = true;
        }
    }
}
