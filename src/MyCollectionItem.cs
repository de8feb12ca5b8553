/*
 * Holds the fields of one collected entry, which may be a folder (IsFolder) or a marked item, with
 * identifiers, link, date, size, type and folder name all kept as strings. Each property reads and
 * writes its backing field directly. The class declares the change-notification interface and a
 * helper for raising it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace FenbeTec
{
    public class MyCollectionItem:INotifyPropertyChanged
    {
        private bool _IsFolder;
        /// <summary>
        /// Flag that separates folder entries from marked items; it has no default other than
        /// false.
        /// </summary>
        public bool IsFolder
        {
            get { return _IsFolder; }
            set { _IsFolder = value; }
        }

        private string _MarkID;
        public string MarkID
        {
            get { return _MarkID; }
            set { _MarkID = value; }
        }

        private string _MarkUrl;
        public string MarkUrl
        {
            get { return _MarkUrl; }
            set { _MarkUrl = value; }
        }

        private string _CreateDate;
        public string CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }


        private string _FolderID;
        public string FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        private string _Size;
        public string Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        private string _TypeUrl;
        public string TypeUrl
        {
            get { return _TypeUrl; }
            set { _TypeUrl = value; }
        }

        private string _TypeStr;
        public string TypeStr
        {
            get { return _TypeStr; }
            set { _TypeStr = value; }
        }

        private string _FolderName;
        public string FolderName
        {
            get { return _FolderName; }
            set { _FolderName = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Calls PropertyChanged only when at least one handler is attached, because an event with
        /// no subscribers is null and invoking it would throw.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
