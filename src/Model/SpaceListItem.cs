/*
 * Holds one entry of a storage listing, a folder or a file, as plain string and bool properties
 * for data binding. The class implements INotifyPropertyChanged, but every setter only stores its
 * value, and NotifyPropertyChanged is the one place that raises the event.
 */
using System;
using System.ComponentModel;
using System.Windows.Resources;  
using System.Windows;
using Microsoft.Phone.Info;
namespace FenbeTec
{
    public class SpaceListItem : INotifyPropertyChanged
    {

        /// <summary>
        /// All values, Size and CreateDate included, are stored as finished strings; nothing here
        /// parses or converts them.
        /// </summary>
        private bool _IsFolder;
        private string _MarkID;
        private string _MarkUrl;
        private string _CreateDate;
        private string _FolderID;
        private string _Size;
        private string _TypeUrl;
        private string _TypeStr;
        private string _FolderName;

        public bool IsFolder
        {
            get { return _IsFolder; }
            set { _IsFolder = value; }
        }
        public string MarkID
        {
            get { return _MarkID; }
            set { _MarkID = value; }
        }
        public string MarkUrl
        {
            get { return _MarkUrl; }
            set { _MarkUrl = value; }
        }
        public string CreateDate
        {
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }
        public string FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }
        public string Size
        {
            get { return _Size; }
            set { _Size = value; }
        }
        public string TypeUrl
        {
            get { return _TypeUrl; }
            set { _TypeUrl = value; }
        }
        public string TypeStr
        {
            get { return _TypeStr; }
            set { _TypeStr = value; }
        }
        public string FolderName
        {
            get { return _FolderName; }
            set { _FolderName = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            // Copies the delegate to a local before the null check, so a handler removed on
            // another thread between the check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
