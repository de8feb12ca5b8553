/*
 * Holds app-wide state that pages read through Application.Current: the root frame, the signed-in
 * token and its string, the file sort order and a track list. On launch it reads the sort order
 * from Setting.xml, using 1 when that file is absent. When UserInfo.xml yields a token with a
 * non-empty TokenString, it stores the token and maps the OOBE start page to Home, so the frame's
 * first navigation lands on Home instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.BackgroundAudio;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FenbeTec.Model;

namespace FenbeTec
{
    public partial class App : Application
    {
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 登入後的Token
        /// </summary>
        public Token App_Token { get; set; }
        /// <summary>
        /// Filled from token.TokenString at launch, alongside App_Token.
        /// </summary>
        public string App_TokenString { get; set; }

        /// <summary>
        /// 檔案排序(Setting.xml)
        /// </summary>
        public int App_SettingFileSort { get; set; }

        public List<AudioTrack> App_MusicAndPhotoList { get; set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
            // The frame becomes the visible root, so whatever page it shows fills the screen.
            RootVisual = RootFrame;
        }

        /// <summary>
        /// 啟動時取回已登入的Token，有Token則直接進入首頁
        /// </summary>
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            IsolatedStorageManage isom = new IsolatedStorageManage();
            // GetSetting is reached only when ChkUserInfo reports the file present; otherwise the
            // default of 1 is used.
            App_SettingFileSort = isom.ChkUserInfo("Setting.xml") ? isom.GetSetting("Setting.xml") : 1;
            if (isom.ChkUserInfo("UserInfo.xml"))
            {
                Token token = isom.GetTokenIsolatedStorage("UserInfo.xml");
                if (token != null && !string.IsNullOrEmpty(token.TokenString))
                {
                    App_Token = token;
                    App_TokenString = token.TokenString;
                    UriMapper mapper = new UriMapper();
                    // The mapper is installed only when a usable token was found, so without one
                    // the OOBE page is shown as requested.
                    mapper.UriMappings.Add(new UriMapping { Uri = new Uri("/Views/OOBE/OOBEPage1.xaml", UriKind.Relative), MappedUri = new Uri("/Views/Home.xaml", UriKind.Relative) });
                    RootFrame.UriMapper = mapper;
                }
            }
        }
    }
}
