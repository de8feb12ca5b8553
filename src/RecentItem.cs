/*
 * Holds one recent file entry as strings, plus an integer ordering number, and notifies bound
 * listeners when a string property changes. Each string setter compares the new value with the
 * stored one. Only when they differ does it store the value and then call NotifyPropertyChanged
 * with that property's name. GroupDate is a separate string stored beside CreateDate, and nothing
 * here derives one from the other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace FenbeTec
{
    public class RecentItem : INotifyPropertyChanged
    {
        private int _OrderByNum;
        /// <summary>
        /// Plain integer property: its setter stores the value with no comparison and no change
        /// event.
        /// </summary>
        public int OrderByNum
        {
            get { return _OrderByNum; }
            set { _OrderByNum = value; }
        }

        private string _MarkID;
        public string MarkID
        {
            get { return _MarkID; }
            set
            {
                // String inequality compares contents, so assigning an equal string, or null over
                // null, raises nothing. Assigning "a" over null, or null over "a", raises one
                // event.
                if (value != _MarkID)
                {
                    // The field is written before notifying, so any handler that reads MarkID
                    // inside the event already sees the new value.
                    _MarkID = value;
                    NotifyPropertyChanged("MarkID");
                }
            }
        }

        private string _MarkUrl;
        public string MarkUrl
        {
            get { return _MarkUrl; }
            set
            {
                if (value != _MarkUrl)
                {
                    _MarkUrl = value;
                    NotifyPropertyChanged("MarkUrl");
                }
            }
        }

        private string _CreateDate;
        public string CreateDate
        {
            get { return _CreateDate; }
            set
            {
                if (value != _CreateDate)
                {
                    _CreateDate = value;
                    NotifyPropertyChanged("CreateDate");
                }
            }
        }

        /// <summary>
        /// Same compare, store, then notify pattern as MarkID, applied to the file's identifier.
        /// </summary>
        private string _FileID;
        public string FileID
        {
            get { return _FileID; }
            set
            {
                if (value != _FileID)
                {
                    _FileID = value;
                    NotifyPropertyChanged("FileID");
                }
            }
        }

        private string _Size;
        public string Size
        {
            get { return _Size; }
            set
            {
                if (value != _Size)
                {
                    _Size = value;
                    NotifyPropertyChanged("Size");
                }
            }
        }

        private string _TypeUrl;
        public string TypeUrl
        {
            get { return _TypeUrl; }
            set
            {
                if (value != _TypeUrl)
                {
                    _TypeUrl = value;
                    NotifyPropertyChanged("TypeUrl");
                }
            }
        }

        private string _TypeStr;
        public string TypeStr
        {
            get { return _TypeStr; }
            set
            {
                if (value != _TypeStr)
                {
                    _TypeStr = value;
                    NotifyPropertyChanged("TypeStr");
                }
            }
        }

        /// <summary>
        /// FileName follows the same guarded-setter pattern, so rebinding an unchanged name causes
        /// no event.
        /// </summary>
        private string _FileName;
        public string FileName
        {
            get { return _FileName; }
            set
            {
                if (value != _FileName)
                {
                    _FileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }
        /// <summary>
        /// Like the other strings, GroupDate raises "GroupDate" only on a real change of content.
        /// </summary>
        private string _GroupDate;
        public string GroupDate
        {
            get { return _GroupDate; }
            set
            {
                if (value != _GroupDate)
                {
                    _GroupDate = value;
                    NotifyPropertyChanged("GroupDate");
                }
            }
        }

        /// <summary>
        /// Raised only by the string setters, with the literal property name as the argument. If a
        /// property is renamed, its string must change too, or listeners matching on the name miss
        /// the update.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when a handler is attached; with no subscribers the event field is
        /// null, and calling it would throw.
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
