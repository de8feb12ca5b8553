/*
 * A pop-up menu control whose buttons navigate to the photo, microphone, video and note pages,
 * plus a photo-upload path driven by a PhotoResult. In that path, cct_Completed keeps the stream
 * and asks for a name. PopRenameCompleted then validates the name, shows the progress overlay and
 * posts the stream with SimpleUpload. Finally, po_UploadCompleted reads the XML status and hides
 * the overlay. ChoosePhoto is the state shared between these steps, and the constructor reads the
 * app-wide Token, so App.App_Token must be set before the control is created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Coding4Fun.Phone.Controls;
using Com.Webstorage.Api;
using Com.Webstorage.Api.Entity;
using Com.Webstorage.Api.Type;
using FenbeTec.Res;
using Com.Webstorage.Api.Http;
using System.Xml.Linq;
using FenbeTec.Model;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.ComponentModel;
using System.Threading;

namespace FenbeTec
{
    public partial class UcPopUpButtonMenu : UserControl
    {
        /// <summary>
        /// Replaced in the constructor by the app's token, whose Inforelay and Webrelay hosts and
        /// TokenString build the service URLs.
        /// </summary>
        Token _token = new Token();
        Verification _verification = new Verification();
        private InfoRelay _infoRelay;
        private UcProgressBarFull _Progress;
        private BackgroundWorker _BackWorker;
        /// <summary>
        /// False by default, which makes the worker report stepped progress instead of a single
        /// one-second wait.
        /// </summary>
        private bool gIsIndeterminate;
        CommonFactory _comm=new CommonFactory();
        string _NowFolderRoot = "";
        Stream ChoosePhoto;
        ErrorCode _error = new ErrorCode();
        /// <summary>
        /// Creates the progress overlay and a cancellable worker and wires up its three events; the
        /// constructor calls this before anything uses _Progress.
        /// </summary>
        void ProgressInit()
        {
            _Progress = new UcProgressBarFull();
            _BackWorker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };

            _BackWorker.DoWork += new DoWorkEventHandler( gBackWorker_DoWork );
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler( gBackWorker_ProgressChanged );
            _BackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler( gBackWorker_RunWorkerCompleted );
        }

        void gBackWorker_ProgressChanged( object sender, ProgressChangedEventArgs e )
        {

            // Queues the value onto the control's Dispatcher, so the overlay is updated on the UI
            // thread.
            Dispatcher.BeginInvoke( () =>
            {

                _Progress.ProgressValue = e.ProgressPercentage;
            } );

        }

        void gBackWorker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
        {

            Dispatcher.BeginInvoke( () =>
            {
                _Progress.HideProgress();
            } );
        }

        void gBackWorker_DoWork( object sender, DoWorkEventArgs e )
        {
            // In stepped mode, the extra i = i+10 combined with the loop's i++ makes the reported
            // values 10, 21, 32 and so on, rising by eleven, with a one-second sleep after each of
            // ten reports. Cancellation is checked only once, before the loop starts.
            if ( !_BackWorker.CancellationPending )
            {
                if ( !gIsIndeterminate )
                {
                    for ( int i = 0; i < 100; i++ )
                    {
                        i = i+10;
                        _BackWorker.ReportProgress( i );
                        System.Threading.Thread.Sleep( 1000 );

                    }
                }
                else
                {
                    System.Threading.Thread.Sleep( 1000 );
                }
            }
        }


        public UcPopUpButtonMenu()
        {
            InitializeComponent();
            ProgressInit();
            // If Application.Current is not an App, the as-cast yields null and this line throws.
            _token = ( System.Windows.Application.Current as App ).App_Token;
            _infoRelay = new InfoRelay( "https://" + _token.Inforelay );
        }


        private void btn_Snapshot_Click(object sender, RoutedEventArgs e)
        {
            Uri uri = new Uri( "/Views/FunctionView/UpLoadFunction/TakePhotoPage.xaml", UriKind.Relative );
            (Application.Current.RootVisual as PhoneApplicationFrame).Navigate( uri );
        }
        
        // 進行輸入檔名程序
        void cct_Completed(object sender, PhotoResult e)
        {
            // A null ChosenPhoto ends the flow without a prompt. The stream is kept in ChoosePhoto
            // for PopRenameCompleted, and the name prompt defaults to the current time formatted
            // as yyyyMMddHHmmss.
            if (e.ChosenPhoto != null)
            {
                ChoosePhoto = e.ChosenPhoto;

                InputPrompt ip = new InputPrompt();
                ip.Message=LocalizedStrings.getString("box_msg_rename_folder");
                ip.Value = DateTime.Now.ToString( "yyyyMMddHHmmss" );
                ip.IsCancelVisible = true;
                ip.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>( PopRenameCompleted );
                ip.Show();
                                               
            }
        }

        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // A null result ends the flow. An empty name, or one that _verification.IsSpac
            // rejects, shows a message and opens a fresh prompt wired back to this same handler,
            // so the user loops here until they give an accepted name or the result is null.
            if ( e.Result == null ) return;
            string renameStr = e.Result;
            if ( renameStr != "" )
            {
                if ( !_verification.IsSpac( renameStr ) )
                {
                    _Progress.ShowProgress( LocalizedStrings.getString("progress_msg_uploading"),0,0);

                    // The upload fields are: at, a URL-encoded default Attribute; pa, the target
                    // folder held in _NowFolderRoot, which starts empty; rn, the Base64 of the
                    // UTF-8 name with .jpg appended; filename, the plain name with .jpg; and
                    // udata, the photo stream. The name "beach", for example, is sent as
                    // "beach.jpg".
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add( "at", System.Net.HttpUtility.UrlEncode( new Com.Webstorage.Api.Entity.Attribute().ToString() ) );

                    parameters.Add( "pa", _NowFolderRoot );
                    parameters.Add( "rn", ( Convert.ToBase64String( System.Text.Encoding.UTF8.GetBytes( renameStr + ".jpg" ) ) ) );
                    parameters.Add( "filename", renameStr + ".jpg" );
                    parameters.Add( "udata", ChoosePhoto );

                    // Posts to the webrelay directupload endpoint with the token string in the
                    // path; the reply arrives in po_UploadCompleted.
                    SimpleUpload po = new SimpleUpload()
                    {
                        url = "https://" + _token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237",
                        parameters = parameters
                    };
                    po.UploadCompleted += new SimpleUpload.UploadCompletedHandler( po_UploadCompleted );
                    po.Submit();
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
                    InputPrompt ip = new InputPrompt();
                    ip.Message = LocalizedStrings.getString("box_msg_rename_folder");
                    ip.Value = DateTime.Now.ToString( "yyyyMMddHHmmss" );
                    ip.IsCancelVisible = true;
                    ip.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>( PopRenameCompleted );
                    ip.Show();
                }
            }
            else
            {
                MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
                InputPrompt ip = new InputPrompt();
                ip.Message = LocalizedStrings.getString("box_msg_rename_folder");
                ip.Value = DateTime.Now.ToString( "yyyyMMddHHmmss" );
                ip.IsCancelVisible = true;
                ip.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>( PopRenameCompleted );
                ip.Show();
            }
        }


        /// <summary>
        /// A null Result is shown as a server-unavailable message. Otherwise the status element of
        /// the XML root decides: "0" means success, and any other code becomes a message through
        /// ErrorCode.WebRelayError. Every branch hides the overlay that PopRenameCompleted showed.
        /// </summary>
        void po_UploadCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                XDocument doc = XDocument.Parse( e.Result );
                XElement root = doc.Root;
                if ( root.Element( "status" ).Value == "0" )
                {
                    _Progress.HideProgress();
                }
                else
                {
                    MessageBox.Show( _error.WebRelayError( root.Element( "status" ).Value ) );
                    _Progress.HideProgress();
                }
            }
            else
            {
                MessageBox.Show( LocalizedStrings.getString( "boxmsg_na_server" ) );
                _Progress.HideProgress();
            }
        }

        private void btn_Microphone_Click(object sender, RoutedEventArgs e)
        {
            // Navigates through the current page's NavigationService, whereas btn_Snapshot calls
            // Navigate on the root frame directly.
            Uri uri = new Uri( "/Views/FunctionView/UpLoadFunction/MicrophonePage.xaml", UriKind.Relative );
            (((PhoneApplicationFrame)Application.Current.RootVisual).Content as PhoneApplicationPage).NavigationService.Navigate( uri );
        }

        private void bnt_VideoRecord_Click(object sender, RoutedEventArgs e)
        {
            Uri uri = new Uri( "/Views/FunctionView/UpLoadFunction/VideoRecordPage.xaml", UriKind.Relative );
            (((PhoneApplicationFrame)Application.Current.RootVisual).Content as PhoneApplicationPage).NavigationService.Navigate( uri );
        }

        private void bnt_NoteTaking_Click(object sender, RoutedEventArgs e)
        {
            Uri uri = new Uri( "/Views/FunctionView/UpLoadFunction/NoteTakingPage.xaml", UriKind.Relative );
            (((PhoneApplicationFrame)Application.Current.RootVisual).Content as PhoneApplicationPage).NavigationService.Navigate( uri );
        }

        private void bnt_NewFolder_Click(object sender, RoutedEventArgs e)
        {
            InputPrompt ip = new InputPrompt();
            ip.Message = LocalizedStrings.getString("box_msg_rename_folder");
            ip.IsCancelVisible = true;
            ip.Completed += new EventHandler<PopUpEventArgs<string, PopUpResult>>( PopUpPromptStringCompleted );
            ip.Show();
        }
        
        private void PopUpPromptStringCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
        }
    }
}
