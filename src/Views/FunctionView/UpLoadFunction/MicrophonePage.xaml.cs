/*
 * Records microphone audio into an in-memory WAV stream, plays it back, and uploads it under a
 * name the user types. A record click writes a WAV header into gStream, and each BufferReady then
 * appends about one second of samples; stop patches the header. Play builds a SoundEffect from
 * that stream on a new thread while a one-second timer counts the recorded time down. Two 33 ms
 * timers pump the XNA dispatcher so microphone and sound events are raised, and one also detects
 * the end of playback. Save prompts for a name, round-trips the stream through isolated storage,
 * and posts it with SimpleUpload. Every upload outcome navigates back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.Audio;
using System.IO;
using System.Windows.Threading;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework;
using System.IO.IsolatedStorage;
using FenbeTec;
using FenbeTec.Res;
using FenbeTec.Model;
using Coding4Fun.Phone.Controls;
using System.Xml.Linq;
using Com.Webstorage.Api.Http;
namespace FenbeTec.Views
{
    public partial class MicrophonePage : PhoneApplicationPage
    {
        /// <summary>
        /// Overlay shown while uploading; created in ProgressInit, shown in PopRenameCompleted and
        /// hidden in po_UploadCompleted.
        /// </summary>
        UcProgressBarFull _Progress;
        /// <summary>
        /// Only produces timed progress values for _Progress; the upload itself runs through
        /// SimpleUpload.
        /// </summary>
        private BackgroundWorker _BackWorker; //background thread
        /// <summary>
        /// Read by gBackWorker_DoWork: false (the default) gives stepped progress reports, true
        /// gives a single one-second wait.
        /// </summary>
        private bool gIsIndeterminate;
        ErrorCode _error = new ErrorCode();
        CommonFactory _comm = new CommonFactory();
        /// <summary>
        /// Replaced in the constructor by the application's token, whose relay host and token
        /// string form the upload URL.
        /// </summary>
        Token _token = new Token();
        //Variables
        private Microphone gMicrophone = Microphone.Default;
        /// <summary>
        /// Sized in recordButton_Click to hold one BufferDuration of samples, and refilled by every
        /// BufferReady.
        /// </summary>
        private byte[] gAudioBuffer;
        /// <summary>
        /// Holds the WAV header followed by raw samples; replaced on each record click and after a
        /// successful upload.
        /// </summary>
        private MemoryStream gStream = new MemoryStream();
        /// <summary>
        /// 33 ms timer created in init that only pumps FrameworkDispatcher.
        /// </summary>
        private DispatcherTimer tDT;
        /// <summary>
        /// 33 ms timer from the constructor that pumps FrameworkDispatcher and also watches for
        /// playback to end.
        /// </summary>
        private DispatcherTimer dt;
        SoundEffectInstance soundInstance;
        /// <summary>
        /// Set by playSound and cleared by dt_Tick or BufferReady once the instance leaves the
        /// Playing state.
        /// </summary>
        bool soundIsPlaying = false;
        /// <summary>
        /// _second, _minute and _hour hold the elapsed recording time, advanced by OnTimerTick.
        /// </summary>
        private int _second = 0;
        private int _minute = 0;
        private int _hour = 0;
        /// <summary>
        /// Copies of the recorded time that OnPlayTimerTick counts down during playback.
        /// </summary>
        private int _second1 = 0;
        private int _minute1 = 0;
        private int _hour1 = 0;
        /// <summary>
        /// Incremented once per BufferReady, which is about once per second given the 1000 ms
        /// buffer duration.
        /// </summary>
        int gSpendTime = 0;
        DispatcherTimer _PlayTimer = new DispatcherTimer();
        DispatcherTimer _RecordTimer = new DispatcherTimer();
        /// <summary>
        /// Folder path taken from the app state "NowFolderRoot" and sent as the "pa" upload
        /// parameter; it stays empty when the key is absent.
        /// </summary>
        private string _NowFolderRoot = "";
        /// <summary>
        /// Status images for the recorded, recording, played and playing states, loaded from the
        /// light or dark theme folder in the constructor.
        /// </summary>
        private BitmapImage _bmp_Recorded;
        private BitmapImage _bmp_Recording;
        private BitmapImage _bmp_Played;
        private BitmapImage _bmp_Playing;
        Verification _verification = new Verification();
        /// <summary>
        /// Kept as a field so po_UploadCompleted can detach its handler from it.
        /// </summary>
        SimpleUpload post;
        /// <summary>
        /// 初始化Background Worker
        /// </summary>
        private void ProgressInit()
        {
            // Both objects must exist before PopRenameCompleted runs, which is why the constructor
            // calls this.
            _Progress = new UcProgressBarFull();
            _BackWorker = new BackgroundWorker();
            _BackWorker.WorkerReportsProgress = true;
            _BackWorker.WorkerSupportsCancellation = true;
            _BackWorker.DoWork += gBackWorker_DoWork;
            _BackWorker.ProgressChanged += gBackWorker_ProgressChanged;
        }
        /// <summary>
        /// 处理Backgroud worker 量度会支付的信息ProgressChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gBackWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The dispatch runs the update on the UI thread, where the app bar and overlay live;
            // the app bar stays hidden for the rest of the upload.
            Dispatcher.BeginInvoke(() =>
            {
                ApplicationBar.IsVisible = false;
                _Progress.IsIndeterminate = false;
                _Progress.ProgressValue = (e.ProgressPercentage);
            });
        }
        /// <summary>
        /// 模拟Backgroud worker工作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            if (!_BackWorker.CancellationPending)
            {
                if (!gIsIndeterminate)
                {
                    // Each pass adds 10 and the loop adds 1, so reported values climb by 11 (10,
                    // 21, 32, ...) with a one-second pause between reports.
                    for (int i = 0; i < 100; i++)
                    {
                        i = i + 10;
                        _BackWorker.ReportProgress(i); //调用ProgressChanged
                        System.Threading.Thread.Sleep(1 * 1000);
                    }
                }
                else
                {
                    System.Threading.Thread.Sleep(1 * 1000);
                }

            }
        }



        public MicrophonePage()
        {

            InitializeComponent();

            txtTimeSpan.Text = "00:00:00";
            ((ApplicationBarIconButton)ApplicationBar.Buttons[0]).Text = LocalizedStrings.getString("app_bar_start_record");

            ((ApplicationBarIconButton)ApplicationBar.Buttons[1]).Text = LocalizedStrings.getString("app_bar_play");

            ((ApplicationBarIconButton)ApplicationBar.Buttons[2]).Text = LocalizedStrings.getString("app_bar_stop");

            ((ApplicationBarIconButton)ApplicationBar.Buttons[3]).Text = LocalizedStrings.getString("app_bar_save");
            // Only record is enabled until there is something to play, stop or save.
            SetButtonStates(true, false, false);

            // 33 ms gives roughly thirty dispatcher updates per second.
            dt = new DispatcherTimer();
            dt.Interval = TimeSpan.FromMilliseconds(33);
            dt.Tick += new EventHandler(dt_Tick);
            dt.Start();

            if (_comm.IsLightTheme())
            {
                _bmp_Played = new BitmapImage(new Uri("/Images/LightTheme/bg_listen1.png", UriKind.RelativeOrAbsolute));
                _bmp_Playing = new BitmapImage(new Uri("/Images/LightTheme/bg_listen2.png", UriKind.RelativeOrAbsolute));
                _bmp_Recorded = new BitmapImage(new Uri("/Images/LightTheme/bg_record1.png", UriKind.RelativeOrAbsolute));
                _bmp_Recording = new BitmapImage(new Uri("/Images/LightTheme/bg_record2.png", UriKind.RelativeOrAbsolute));
                StatusImage.Source = _bmp_Recorded;
            }
            else
            {
                _bmp_Played = new BitmapImage(new Uri("/Images/bg_listen1.png", UriKind.RelativeOrAbsolute));
                _bmp_Playing = new BitmapImage(new Uri("/Images/bg_listen2.png", UriKind.RelativeOrAbsolute));
                _bmp_Recorded = new BitmapImage(new Uri("/Images/bg_record1.png", UriKind.RelativeOrAbsolute));
                _bmp_Recording = new BitmapImage(new Uri("/Images/bg_record2.png", UriKind.RelativeOrAbsolute));
                StatusImage.Source = _bmp_Recorded;
            }
            // Must run before any upload, since the URL and token string come from _token.
            _token = ((App)Application.Current).App_Token;
            StatusImage.Source = _bmp_Recorded;
            ProgressInit();
            init();
            // Reads the folder chosen on an earlier page; Home removes this key, so when the page
            // is opened from Home the path stays empty.
            if (PhoneApplicationService.Current.State.ContainsKey("NowFolderRoot") && PhoneApplicationService.Current.State["NowFolderRoot"] != null)
            {
                _NowFolderRoot = PhoneApplicationService.Current.State["NowFolderRoot"].ToString();
            }
        }

        private void dt_Tick(object sender, EventArgs e)
        {
            try
            {
                // XNA audio and microphone events need FrameworkDispatcher.Update outside a Game
                // loop; any exception it throws is ignored.
                FrameworkDispatcher.Update();
            }
            catch { }
            // Detects the natural end of playback. It re-enables record, play and save and
            // restores the full recorded time that the countdown overwrote. soundInstance is
            // assigned before the flag is set, so it is not null here.
            if (soundIsPlaying && soundInstance.State != SoundState.Playing)
            {
                // nählt sich gerade das der Sound gestoppt wird, dann schalte die Button wieder scharf
                soundIsPlaying = false;
                SetButtonStates(true, true, false);
                StatusImage.Source = _bmp_Played;
                txtTimeSpan.Text = _hour.ToString("00") + ":" + _minute.ToString("00") + ":" + _second.ToString("00");
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Example: 00:00:59 ticks to a _second of 60, which resets to 0 and carries into
            // _minute, showing 00:01:00; the minute check comes after it, so 00:59:59 becomes
            // 01:00:00.
            _second += 1;
            if (_second == 60)
            {
                _second = 0;
                _minute += 1;
            }
            if (_minute == 60)
            {
                _minute = 0;
                _hour += 1;
            }
            txtTimeSpan.Text = _hour.ToString("00") + ":" + _minute.ToString("00") + ":" + _second.ToString("00");
        }

        /// <summary>
        /// Button order is record, play, stop and save; save follows the play flag, so saving is
        /// possible exactly when playback is.
        /// </summary>
        private void SetButtonStates(bool recordEnabled, bool playEnabled, bool stopEnabled)
        {
            (ApplicationBar.Buttons[0] as ApplicationBarIconButton).IsEnabled = recordEnabled;
            (ApplicationBar.Buttons[1] as ApplicationBarIconButton).IsEnabled = playEnabled;
            (ApplicationBar.Buttons[2] as ApplicationBarIconButton).IsEnabled = stopEnabled;
            (ApplicationBar.Buttons[3] as ApplicationBarIconButton).IsEnabled = playEnabled;
        }

        private void init()
        {
            //XNA engine muss updgedatet werden um den Buffer zu füllen
            tDT = new DispatcherTimer();
            tDT.Interval = TimeSpan.FromMilliseconds(33);
            // Pumps the XNA dispatcher so the microphone's BufferReady events are delivered while
            // recording.
            tDT.Tick += (c, e) =>
            {
                try
                {
                    FrameworkDispatcher.Update();
                }
                catch { }
            };
            tDT.Start();

            //Ereignishandler für BufferReady
            gMicrophone.BufferReady += new EventHandler<EventArgs>(gMicrophone_BufferReady);
        }

        private void OnPlayTimerTick(object sender, EventArgs e)
        {
            // Example: starting at 00:01:00, the second becomes -1 and wraps to 59 with the minute
            // dropping to 0, giving 00:00:59. On reaching all zeros the timer stops and returns
            // before updating the text, and dt_Tick later shows the full time again.
            _second1 -= 1;
            if (_second1 == 0 && _minute1 == 0 && _hour1 == 0)
            {
                _PlayTimer.Stop();
                _PlayTimer.Tick -= new EventHandler(OnPlayTimerTick);
                return;
            }
            if (_second1 < 0)
            {
                _second1 = 59;
                _minute1 -= 1;
            }
            // The hour is decremented only when it is non-zero, so it never goes below zero.
            if (_minute1 < 0)
            {
                _minute1 = 59;
                if (_hour1 != 0)
                    _hour1 -= 1;
            }
            if (_second1 < 0)
            {
                _PlayTimer.Stop();
                _PlayTimer.Tick -= new EventHandler(OnPlayTimerTick);
                return;
            }
            txtTimeSpan.Text = _hour1.ToString("00") + ":" + _minute1.ToString("00") + ":" + _second1.ToString("00");
        }

        private void gMicrophone_BufferReady(object sender, EventArgs e)
        {
            gSpendTime++;

            // The same end-of-playback check as dt_Tick, except that here the status image is set
            // to _bmp_Playing.
            if (soundIsPlaying && soundInstance.State != SoundState.Playing)
            {
                // nählt sich gerade das der Sound gestoppt wird, dann schalte die Button wieder scharf
                soundIsPlaying = false;
                SetButtonStates(true, true, false);
                StatusImage.Source = _bmp_Playing;
                txtTimeSpan.Text = _hour.ToString("00") + ":" + _minute.ToString("00") + ":" + _second.ToString("00");
            }
            // Puffer-Daten auslesen --> Array des Byte Puffers gAudioBuffer
            gMicrophone.GetData(gAudioBuffer);
            // Stream schreiben
            gStream.Write(gAudioBuffer, 0, gAudioBuffer.Length);
        }
        /// <summary>
        /// Click Event for gRecord Button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void recordButton_Click(object sender, EventArgs e)
        {
            // Replacing the stream discards any earlier recording.
            gStream = null;
            gStream = new MemoryStream();

            txtTimeSpan.Text = "00:00:00";
            _second = 0;
            _minute = 0;
            _hour = 0;

            _RecordTimer.Interval = TimeSpan.FromSeconds(1);
            // The handler is attached on every record click and detached in stopButton_Click.
            _RecordTimer.Tick += new EventHandler(OnTimerTick);
            _RecordTimer.Start();

            StatusImage.Source = _bmp_Recording;
            // The header goes in first so the samples follow it; its size fields are filled in by
            // UpdateWavHeader when recording stops.
            WavHeader.WriteWavHeader(gStream, gMicrophone.SampleRate);
            SetButtonStates(false, false, true);

            // A 1000 ms duration makes BufferReady fire about once per second. The buffer is sized
            // for that duration: at 16000 Hz, 16-bit mono that is 32000 bytes. It must be
            // allocated before Start because BufferReady reads into it.
            gMicrophone.BufferDuration = TimeSpan.FromMilliseconds(1000);
            gAudioBuffer = new byte[gMicrophone.GetSampleSizeInBytes(gMicrophone.BufferDuration)];
            gMicrophone.Start();
        }
        /// <summary>
        /// Event Handler Stop 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void stopButton_Click(object sender, EventArgs e)
        {
            //record Mode		
            if (gMicrophone.State == MicrophoneState.Started)
            {
                //update WavHeader before write to IsolatedStorage
                gMicrophone.Stop();

                _RecordTimer.Stop();
                _RecordTimer.Tick -= new EventHandler(OnTimerTick);
                // Runs after the microphone stops so the header records the final length of the
                // stream.
                WavHeader.UpdateWavHeader(gStream);
            }
            else if (soundInstance != null && soundInstance.State == SoundState.Playing) //play mode
            {
                // Stopping by hand skips dt_Tick's end check, so the buttons and image are reset
                // below instead.
                soundInstance.Stop();
                _PlayTimer.Stop();
                _PlayTimer.Tick -= new EventHandler(OnPlayTimerTick);

            }
            SetButtonStates(true, true, false); //Reset Mode,Play,save
            StatusImage.Source = _bmp_Played;
        }

        private void playButton_Click(object sender, EventArgs e)
        {

            // Plays only when recording has stopped, the stream holds data and the time shown is
            // not zero, so a take shorter than one timer tick cannot be played.
            if (gMicrophone.State == MicrophoneState.Stopped && gStream.Length > 0 && txtTimeSpan.Text != "00:00:00")
            {
                //==> play music
                SetButtonStates(false, false, true);
                StatusImage.Source = _bmp_Playing;

                // Playback starts on a separate thread; dt_Tick later notices when it ends.
                Thread t = new Thread(new ThreadStart(playSound));
                t.Start();

                // The countdown starts from the recorded time and ends at 00:00:00.
                _hour1 = _hour;
                _minute1 = _minute;
                _second1 = _second;
                _PlayTimer.Interval = TimeSpan.FromSeconds(1);
                _PlayTimer.Tick += new EventHandler(OnPlayTimerTick);
                _PlayTimer.Start();

            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Tears down the page's timers and microphone handler; gMicrophone is left null, so
            // the page cannot record again after this.
            _PlayTimer.Tick -= new EventHandler(OnPlayTimerTick);

            tDT.Tick -= (c, s) =>
            {
                try
                {
                    FrameworkDispatcher.Update();
                }
                catch { }
            };
            tDT.Stop();
            tDT = null;
            dt.Stop();

            gMicrophone.BufferReady -= new EventHandler<EventArgs>(gMicrophone_BufferReady);
            gMicrophone.Stop();
            gMicrophone = null;
        }

        /// <summary>
        /// Methode um die aufgenommenen Musik Daten im Mediaplayer wiederzugeben
        /// wird für den tHread benötigt, muss eine eigene Methode sein, da Threads keine direkten
        /// Parameter vertragen
        /// </summary>
        void playSound()
        {
            // Uses the microphone's sample rate and mono, the format the samples were captured in.
            SoundEffect sound = new SoundEffect(gStream.ToArray(), gMicrophone.SampleRate, AudioChannels.Mono);
            soundInstance = sound.CreateInstance();
            // The flag is set only after soundInstance exists, so the checks in dt_Tick and
            // BufferReady never read a null instance.
            soundIsPlaying = true;
            soundInstance.Play();
        }

        private void WriteStreamInIsolatedStorage(string pFileName, Stream pStream)
        {
            // Any existing file with the same name is deleted, then the file is recreated and
            // filled with the bytes of gStream.
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isolatedStorage.FileExists(pFileName))
                {
                    isolatedStorage.DeleteFile(pFileName);
                }
                using (IsolatedStorageFileStream wavFile = new IsolatedStorageFileStream(pFileName, FileMode.Create, isolatedStorage))
                {
                    Byte[] b;
                    b = gStream.ToArray();
                    wavFile.Write(b, 0, b.Length);
                    wavFile.Flush();
                }
            }

        }

        private void PopRenameCompleted(object sender, PopUpEventArgs<string, PopUpResult> e)
        {
            // A null result means the prompt was cancelled.
            if (e.Result == null) //Cancel button
                return;
            string sFoldeName = e.Result;
            // An empty name falls through to the empty-name message at the end.
            if (sFoldeName != "")
            {
                // When _verification.IsSpac returns true, the name is rejected with a message.
                if (!_verification.IsSpac(sFoldeName))
                {
                    // RunWorkerAsync throws InvalidOperationException on a busy worker, hence the
                    // check.
                    if (!_BackWorker.IsBusy) //doing backgroudWorker
                    {
                        _BackWorker.RunWorkerAsync();
                    }

                    _Progress.ShowProgress(LocalizedStrings.getString("progress_msg_uploading"), 0, 0);

                    //save data to local
                    WriteStreamInIsolatedStorage("cusrecord.wav", gStream);

                    // The stream is closed after saving; po_UploadCompleted replaces it on
                    // success.
                    gStream.Close();
                    //the page is left when the upload completes
                    gMicrophone.BufferReady -= new EventHandler<EventArgs>(gMicrophone_BufferReady);
                    // The dispatcher timers stop because the page is left once the upload
                    // completes.
                    tDT.Stop();
                    dt.Stop();
                    using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        // The saved file is read back into memory, so the upload does not depend
                        // on the file staying open.
                        using (IsolatedStorageFileStream wavFile = new IsolatedStorageFileStream("cusrecord.wav", FileMode.Open, isolatedStorage))
                        {
                            var memStream = new MemoryStream();
                            wavFile.CopyTo(memStream);
                            Dictionary<string, Object> parameters = new Dictionary<string, Object>();
                            parameters.Add("at", System.Net.HttpUtility.UrlEncode(new Com.Webstorage.Api.Entity.Attribute().ToString()));
                            parameters.Add("pa", _NowFolderRoot);
                            // "rn" is the Base64 of the UTF-8 file name; for example, "a" becomes
                            // "a.wav" and then "YS53YXY=".
                            parameters.Add("rn", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sFoldeName + ".wav")));
                            parameters.Add("filename", sFoldeName + ".wav");
                            // The payload is a fresh MemoryStream copy of the file bytes.
                            parameters.Add("udata", new MemoryStream(memStream.ToArray()));

                            // The URL is built from the token's relay host and token string.
                            post = new SimpleUpload()
                            {
                                url = "https://" + _token.Webrelay + "/webrelay/directupload/" + _token.TokenString + "/?dis=79121237",
                                parameters = parameters
                            };
                            post.UploadCompleted += po_UploadCompleted;
                            // The response arrives later in po_UploadCompleted.
                            post.Submit();
                        }
                        // delete used up local storage
                        if (isolatedStorage.FileExists("cusrecord.wav"))
                        {
                            // Deleting the local file right after Submit is fine, because the
                            // payload is already held in memory.
                            isolatedStorage.DeleteFile("cusrecord.wav");
                        }
                    }
                }
                else
                {
                    MessageBox.Show(LocalizedStrings.getString("please_enter_correct_keyword"));
                }
                return;
            }

            MessageBox.Show(LocalizedStrings.getString("box_msg_error_file_name_empty"));
        }
        private void saveButton_Click(object sender, EventArgs e)
        {
            // The default name is the current local time as fourteen digits (yyyyMMddHHmmss).
            InputPrompt dialog = new InputPrompt
            {
                Message = LocalizedStrings.getString("box_msg_rename_folder"),
                Value = DateTime.Now.ToString("yyyyMMddHHmmss"),
                IsCancelVisible = true
            };
            dialog.Completed += PopRenameCompleted;
            dialog.Show();
        }
        void po_UploadCompleted(object sender, Com.Webstorage.Api.Http.DownloadStringCompletedEventArgs e)
        {
            // A null result is treated as an unreachable server.
            if (e.Result != null)
            {
                XDocument doc = XDocument.Parse(e.Result);
                XElement root = doc.Root;
                // The response is parsed as XML; a status of "0" means success and anything else
                // is mapped to a message by WebRelayError.
                if (root.Element("status").Value == "0")//成功
                {
                    _Progress.HideProgress();
                    StatusImage.Source = _bmp_Recorded;
                    // Resets the stream and both time sets so the page starts clean, though it
                    // then navigates back.
                    gStream.Dispose();
                    gStream.Close();
                    gStream = new MemoryStream();
                    txtTimeSpan.Text = "00:00:00";
                    _second = 0;
                    _minute = 0;
                    _hour = 0;
                    _second1 = 0;
                    _minute1 = 0;
                    _hour1 = 0;
                    NavigationService.GoBack();

                }
                else
                {
                    MessageBox.Show(_error.WebRelayError(root.Element("status").Value));
                    _Progress.HideProgress();
                    NavigationService.GoBack();
                }
                // The handler is detached only on the two XML paths, not when the result is null.
                post.UploadCompleted -= po_UploadCompleted;
            }
            else
            {
                MessageBox.Show(LocalizedStrings.getString("boxmsg_na_server"));
                _Progress.HideProgress();
                NavigationService.GoBack();
            }

        }
    }

}
