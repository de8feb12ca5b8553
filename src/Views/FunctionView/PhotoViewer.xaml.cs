/*
 * Shows one image for the FolderID left in the phone's shared state, downloaded through the
 * signed-in token's webrelay host with the token in the path. Without that key, the image source
 * is never set.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using FenbeTec.Model;

namespace FenbeTec.Views.FunctionView
{
    /// <summary>
    /// 瀏覽圖片(清單所選的FolderID)
    /// </summary>
    public partial class PhotoViewer : PhoneApplicationPage
    {
        public PhotoViewer()
        {
            InitializeComponent();
            Token token = (Application.Current as App).App_Token;
            if (PhoneApplicationService.Current.State.ContainsKey("FolderID"))
            {
                string url = "https://" + token.Webrelay + "/webrelay/directdownload/" + token.TokenString + "/?dis=79121237";
                // The stored value is turned into text with ToString and appended without URL
                // escaping.
                url += "&fi=" + PhoneApplicationService.Current.State["FolderID"].ToString() + "&pv=1";
                PhotoImage.Source = new BitmapImage(new Uri(url, UriKind.Absolute));
            }
        }
    }
}
