/*
 * Lets the user take a photo with the phone camera, name it, and upload it as a JPEG into the
 * current web storage folder. The camera opens once, when the page first loads. A confirmed photo
 * keeps its stream and opens a name prompt, which repeats until an acceptable name is entered. A
 * valid name starts a timed progress animation on a background worker and submits a form upload to
 * the web relay host taken from the app's token. The upload callback reads the XML status, reports
 * any error, hides the progress and navigates back, then releases the photo stream.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.IO;
using System.Windows.Resources;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Xml.Linq;
using FenbeTec.Model;
using System.Threading;
using System.Text;
using Microsoft.Phone.Shell;
using System.Collections.Generic;
using FenbeTec.ViewModels.DataService;

namespace FenbeTec.Views.FunctionView.UpLoadFunction
{
    public partial class TakePhotoPage : PhoneApplicationPage
    {
        //Parameter
        CommonFactory _comm = new CommonFactory();
        ErrorCode _error = new ErrorCode();
        /// <summary>
        /// Target folder path sent as the "pa" form field; it stays empty when the application
        /// state has no "NowFolderRoot" entry.
        /// </summary>
        string _NowFolderRoot = "";
        Token _token = new Token();
        Verification _verification = new Verification();

        private UcProgressBarFull _Progress = null;
        private System.ComponentModel.BackgroundWorker _BackWorker = null;
        /// <summary>
        /// Never set in this page, so the worker always runs the stepped loop rather than the
        /// single one-second wait.
        /// </summary>
        private bool gIsIndeterminate = false;
        private void ProgressInit() { _Progress = new UcProgressBarFull(); _BackWorker = new System.ComponentModel.BackgroundWorker(); _BackWorker.WorkerReportsProgress = true; _BackWorker.WorkerSupportsCancellation = true; _BackWorker.DoWork += gBackWorker_DoWork; _BackWorker.ProgressChanged += gBackWorker_ProgressChanged; }
        /// <summary>
        /// Switches the bar back to determinate and shows the reported percentage, marshalled onto
        /// the UI thread.
        /// </summary>
        private void gBackWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        { Dispatcher.BeginInvoke(() => { _Progress.IsIndeterminate = false; _Progress.ProgressValue = e.ProgressPercentage; }); }
        /// <summary>
        /// The bar advances on a timer, not on bytes sent. Each pass adds 11 (the loop's i++ plus
        /// 10), so it reports 10, 21, 32 and so on, one second apart, for about ten seconds.
        /// Cancellation is checked only once, before the loop starts.
        /// </summary>
        private void gBackWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        { if (!_BackWorker.CancellationPending) { if (!gIsIndeterminate) { for (int i = 0; i < 100; i++) { i += 10; _BackWorker.ReportProgress(i); Thread.Sleep(1000); } } else { Thread.Sleep(1000); } } }

        #region "WEBStorage API"
        private Com.Webstorage.Api.Http.SimpleUpload post = null;
        private Stream ChoosePhoto = null;
        private Com.Webstorage.Api.InfoRelay _infoRelay;
        #endregion
        private CameraCaptureTask cct = new CameraCaptureTask();

        public TakePhotoPage()
        {
            InitializeComponent();
            ProgressInit();
            if ((PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot") && PhoneApplicationService.Current.State["NowFolderRoot"] != null))
                _NowFolderRoot = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();

            _token = (App.Current as App).App_Token;
            _infoRelay = new Com.Webstorage.Api.InfoRelay("https://" + _token.Inforelay);
            cct.Completed += new EventHandler<PhotoResult>(cct_Completed);
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Unhooked first so that a later Loaded, such as when the page comes back into view
            // after the camera closes, does not open the camera again.
            this.Loaded -= new RoutedEventHandler(MainPage_Loaded);
            cct.Show();
        }

        private void cct_Completed(object sender, PhotoResult e)
        {
            if (e.TaskResult == TaskResult.OK)
            {
                if (e.ChosenPhoto != null)
                {
                    // Kept open and sent as the upload body; it is disposed only in the upload
                    // callback.
                    ChoosePhoto = e.ChosenPhoto;
                    //輸入完後的行為
                    InputPrompt inputBox = new InputPrompt
                    {
                        Message = Res.LocalizedStrings.getString("box_msg_rename_folder"),
                        Value = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        IsCancelVisible = true,
                    };
                    // The default name is the capture time as yyyyMMddHHmmss, a 14-digit string,
                    // to which ".jpg" is added later.
                    inputBox.Completed += PopRenameCompleted;
                    inputBox.Show();
                }
            }
        }

        //輸入完後的行為
        void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // A null result leaves the page as it is, with nothing uploaded.
            if (e.Result != null)
            {
                var result = e.Result;
                
                if (result != "")
                {
                    // A name for which IsSpac returns true is rejected with a message, and the
                    // prompt is shown again with a fresh timestamp default.
                    if (!_verification.IsSpac(result))
                    {
                        // The IsBusy check keeps RunWorkerAsync from being called while an earlier
                        // run is still going, which would throw.
                        if (!this._BackWorker.IsBusy) { this._BackWorker.RunWorkerAsync(); }
                        _Progress.ShowProgress(Res.LocalizedStrings.getString("progress_msg_uploading"), 0, 0);

                        //Post a form
                        Dictionary<string, object> parameters = new Dictionary<string, object>
				        {
					        { "at", HttpUtility.UrlEncode(new Com.Webstorage.Api.Entity.Attribute().ToString()) },
					        { "pa", _NowFolderRoot },
					        { "rn", Convert.ToBase64String(Encoding.UTF8.GetBytes(result + ".jpg")) },
					        { "filename", result + ".jpg"},
					        { "udata", ChoosePhoto}
				        };

                        // The "rn" field carries the name plus ".jpg", encoded as UTF-8 and then
                        // Base64, so "a" becomes "a.jpg" and then "YS5qcGc="; "filename" sends the
                        // same name in plain text. The URL puts the token string in the path on
                        // the token's web relay host.
                        post = new Com.Webstorage.Api.Http.SimpleUpload()
                        {
                            url = "https://" + _token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237",
                            parameters = parameters
                        };
                        post.UploadCompleted += po_UploadCompleted;
                        post.Submit();
                    }
                    else//檢查上傳輸入資料
                    {
                        MessageBox.Show(Res.LocalizedStrings.getString("please_enter_correct_keyword"));
                        InputPrompt inputBox = new InputPrompt
                        {
                            Message = Res.LocalizedStrings.getString("box_msg_rename_folder"),
                            Value = DateTime.Now.ToString("yyyyMMddHHmmss"),
                            IsCancelVisible = true,
                        };
                        inputBox.Completed += PopRenameCompleted;
                        inputBox.Show();
                    }
                }
                else
                {
                    // An empty name gets its own message before the prompt reopens.
                    MessageBox.Show(Res.LocalizedStrings.getString("box_msg_error_file_name_empty"));
                    InputPrompt inputBox = new InputPrompt
                    {
                        Message = Res.LocalizedStrings.getString("box_msg_rename_folder"),
                        Value = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        IsCancelVisible = true,
                    };
                    inputBox.Completed += PopRenameCompleted;
                    inputBox.Show();
                }
            }
        }

        //Upload的Complted事件
        private void po_UploadCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                XDocument document = XDocument.Parse(e.Result);
                var root = document.Root;

                // A status of "0" under the root element means success; any other value is passed
                // to WebRelayError for the message text. Every branch hides the progress and
                // returns to the previous page.
                if (root.Element("status").Value == "0")
                {
                    _Progress.HideProgress();
                     NavigationService.GoBack();
                }
                else
                {
                    MessageBox.Show(_error.WebRelayError(root.Element("status").Value));
                    _Progress.HideProgress();
                    NavigationService.GoBack();
                }
            }
            else
            {
                // With no response body, the null result itself is handed to WebRelayError.
                MessageBox.Show(_error.WebRelayError(e.Result));
                _Progress.HideProgress();
                NavigationService.GoBack();
            }

            // Unhooking the handler and disposing the photo stream run after every outcome, so the
            // stream stays open for the whole upload and is not reused afterwards.
            this.post.UploadCompleted -= new Com.Webstorage.Api.Http.SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
            ChoosePhoto.Dispose();
        }
        
    }
}
