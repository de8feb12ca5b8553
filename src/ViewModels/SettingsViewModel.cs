/*
 * Exposes the signed-in user's Id to the settings page and raises PropertyChanged only when the
 * value changes. LoadData copies the Id from the app's App_Token, so a token must already be set
 * when it runs.
 */
using System.ComponentModel;
using System.Windows;

namespace FenbeTec.ViewModels
{
    /// <summary>
    /// 系統設定頁的資料
    /// </summary>
    public class SettingsViewModel : INotifyPropertyChanged
    {
        private string _UserId;
        public string UserId
        {
            get { return _UserId; }
            set
            {
                if (_UserId != value)
                {
                    _UserId = value;
                    NotifyPropertyChanged("UserId");
                }
            }
        }

        public void LoadData()
        {
            UserId = (Application.Current as App).App_Token.Id;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copied to a local so that a handler removed after the null check cannot cause a null
            // call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
