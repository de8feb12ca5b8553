/*
 * Lets the user type a note and upload it as a .txt file to the current folder. Saving asks for a
 * file name, which defaults to the current time as yyyyMMddHHmmss. Empty names and names with
 * forbidden characters are rejected. Otherwise a timed background worker animates the progress
 * popup while SimpleUpload posts the text to the web relay. The completion handler reads the XML
 * status, hides the popup and navigates back whether or not the upload succeeded.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.IO;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Text;
using Com.Webstorage.Api.Http;
using Com.Webstorage.Api.OAuth;
using Com.Webstorage.Api.SyncCommon;
using Com.Webstorage.Api.Parser;
using System.Windows.Resources;
using System.Xml.Linq;
using FenbeTec.Model;
using Coding4Fun.Phone.Controls;
using System.ComponentModel;
using System.Threading;

namespace FenbeTec.Views
{
    public partial class NoteTakingPage : PhoneApplicationPage
    {
        private UcProgressBarFull _Progress;
        private BackgroundWorker _BackWorker;
	private bool gIsIndeterminate = false;
        private SimpleUpload post;
        private void ProgressInit()
        {
            _Progress = new UcProgressBarFull();

            _BackWorker = new BackgroundWorker();
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += new DoWorkEventHandler(gBackWorker_DoWork);
            _BackWorker.ProgressChanged += new ProgressChangedEventHandler(gBackWorker_ProgressChanged);
        }
        void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Updates the bar through the Dispatcher so the control is touched only on the UI
            // thread. The first report also switches the bar out of indeterminate mode.
            Dispatcher.BeginInvoke(() =>
            {
                this._Progress.IsIndeterminate = false;
                this._Progress.ProgressValue = e.ProgressPercentage;
            });
        }
        /// <summary>
        /// This does not track the upload; it simulates progress. The loop adds 10 and then 1 on
        /// each pass, so it reports 10, 21, 32 and so on, one second apart. When gIsIndeterminate
        /// is set, it only sleeps for one second.
        /// </summary>
        void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (!_BackWorker.CancellationPending)
            {
		if (!gIsIndeterminate)
		{
	                for (int i = 0; i < 100; i++)
        	        {
                	    i = i + 10;
                    	    _BackWorker.ReportProgress(i);
                    	    Thread.Sleep(1000);
	                }
		}
		else
			Thread.Sleep(1000);
            }
        }
        private Verification _verification = new Verification();
        private string _NowFolderRoot = "";
        private CommonFactory _comm = new CommonFactory();
        private Token _token = new Token();
        private ErrorCode _error = new ErrorCode();
        public NoteTakingPage()
        {
            InitializeComponent();
	    	ProgressInit();
            // The app-wide token supplies the relay host and the token string used in the upload
            // URL.
            _token = (Application.Current as App).App_Token;
            // Language
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = Res.LocalizedStrings.getString("app_bar_menu_save");
            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = Res.LocalizedStrings.getString("long_click_delete");
            // The target folder comes from page state stored under NowFolderRoot; without it, the
            // upload path stays empty.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot"))
            {
                _NowFolderRoot = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();
            }

        }

        void SaveRecording_Click(object sender, EventArgs e)
        {
			InputPrompt ip = new InputPrompt();
			ip.Message = Res.LocalizedStrings.getString("box_msg_rename_folder");
			ip.Value = DateTime.Now.ToString("yyyyMMddHHmmss");
			ip.IsCancelVisible = true;
			ip.Completed += PopRenameCompleted;
			ip.Show();
        }
		
		void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
		{
			if (e.Result != null)
			{
				string gResult = e.Result;
				if (gResult != "")
				{
					if (_verification.IsSpac(gResult) == false)
					{
        			    		// RunWorkerAsync throws while the worker is busy, so a save made
        			    		// during a running animation reuses the current run.
        			    		if (!_BackWorker.IsBusy)
            						_BackWorker.RunWorkerAsync();
        
		           			_Progress.ShowProgress(Res.LocalizedStrings.getString("progress_msg_uploading"), 0, 0);
					
						Dictionary<string, object> Dpar = new Dictionary<string, object>();
				            	// The upload fields are: at, the URL-encoded attribute string; pa,
				            	// the target folder; rn, the Base64 UTF-8 name with the .txt
				            	// extension; filename, the same name in plain text; and udata, a
				            	// stream of the note's UTF-8 bytes.
				            	Dpar.Add("at", HttpUtility.UrlEncode(new Com.Webstorage.Api.Entity.Attribute().ToString()));
						Dpar.Add("pa", _NowFolderRoot);
				            	Dpar.Add("rn", Convert.ToBase64String(Encoding.UTF8.GetBytes(gResult+".txt")));
				            	Dpar.Add("filename", gResult +".txt");
						Dpar.Add("udata", new MemoryStream(Encoding.UTF8.GetBytes(textbox2.Text)));

						post = new SimpleUpload
				        	{
				            	     url = "https://"+_token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237",
			        		     parameters = Dpar
					        };
        					post.UploadCompleted += new SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
					        post.Submit();
					}
					else
						MessageBox.Show(FenbeTec.Res.LocalizedStrings.getString("please_enter_correct_keyword"));
				}
				else
					MessageBox.Show(Res.LocalizedStrings.getString("box_msg_error_file_name_empty"));
			}
		}
        void po_UploadCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            if (e.Result != null)
            {
                XDocument xmldoc = XDocument.Parse(e.Result);
                XElement root = xmldoc.Root;
		// A status of 0 means success and clears the note. Any other status is turned into a
		// message by ErrorCode before the page closes.
		if (root.Element("status").Value == "0")
		{
					_Progress.HideProgress();
                    			textbox2.Text = "";
        				base.NavigationService.GoBack();
		}
		else
		{
			MessageBox.Show(_error.WebRelayError(root.Element("status").Value));
					_Progress.HideProgress();
	        			base.NavigationService.GoBack();
		}


                // Removing a freshly built delegate still detaches the earlier one, because
                // delegates for the same method and target compare equal.
                post.UploadCompleted -= new SimpleUpload.UploadCompletedHandler(po_UploadCompleted);
            }
            else
            {
                // A null Result is reported as the server being unavailable.
                MessageBox.Show(Res.LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                base.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Leaves the page without uploading, discarding the typed text.
        /// </summary>
        void DeleteRecording_Click(object sender, EventArgs e)
        {
            	base.NavigationService.GoBack();
        }
    }
}
