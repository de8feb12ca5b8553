/*
 * Holds the data for one entry in a photo list: a folder flag, a mark id, a file id, a file name,
 * a bitmap and a mark icon path. It implements INotifyPropertyChanged, but each property setter
 * only stores its value into the backing field. The event is raised only through the private
 * NotifyPropertyChanged helper, and none of the setters call it.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;

namespace FenbeTec
{
    /// <summary>
    /// 整合照片資訊類別
    /// </summary>
    public class RecentPhotoItem : INotifyPropertyChanged
    {
        private bool _IsFolder;
        /// <summary>
        /// 判斷是否為資料夾
        /// </summary>
        public bool IsFolder
        {
            get { return _IsFolder; }
            set { _IsFolder = value; }
        }
        private string _MarkID;
        /// <summary>
        /// 我的最愛
        /// </summary>
        public string MarkID
        {
            get { return _MarkID; }
            set { _MarkID = value; }
        }
        private string _FileID;
        /// <summary>
        /// 檔案代號
        /// </summary>
        public string FileID
        {
            get { return _FileID; }
            set { _FileID = value; }
        }
        private string _FileName;
        /// <summary>
        /// 檔案名稱
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            set { _FileName = value; }
        }

        
        /// <summary>
        /// Holds an already created BitmapImage for display. The class does not load or decode the
        /// image itself.
        /// </summary>
        private BitmapImage _Bmp;
        /// <summary>
        /// 照片圖片
        /// </summary>
        public BitmapImage Bmp
        {
            get { return _Bmp; }
            set { _Bmp = value; }
        }
        private string _MarkUrl;
        /// <summary>
        /// 是否加入最愛
        /// </summary>
        public string MarkUrl
        {
            get { return _MarkUrl; }
            set { _MarkUrl=value; }
        }
        #region INotifyPropertyChanged Members
        /// <summary>
        /// 屬性變更事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 通知屬性變更
        /// </summary>
        /// <param name="propertyName">屬性名稱</param>
        private void NotifyPropertyChanged(string propertyName)
        {
            // The null check keeps a raise with no subscribers from throwing a
            // NullReferenceException.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
