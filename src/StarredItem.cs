/*
 * Holds one starred entry's fields for data binding. Every property except OrderByNum raises
 * PropertyChanged with its own name, and only when the new value differs from the stored one. A
 * bound view therefore refreshes just the field that changed, and assigning the same value again
 * sends nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Collections.ObjectModel;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.ComponentModel;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Com.Webstorage.Api;
using FenbeTec.Model;

namespace FenbeTec
{
    public class StarredItem : INotifyPropertyChanged
    {
        /// <summary>
        /// OrderByNum's setter neither compares nor notifies, so a bound view does not see later
        /// changes to this value.
        /// </summary>
        private int _OrderByNum;
        /// <summary>
        /// The string fields start as null, so the first assignment of any non-null text, including
        /// an empty string, counts as a change and raises the event.
        /// </summary>
        private string _MarkID;
        private string _MarkUrl;
        private string _CreateDate;
        private string _FileID;
        private string _Size;
        private string _TypeUrl;
        private string _TypeStr;
        private string _FileName;
        private string _GroupDate;
        private bool _IsFolder;

        public int OrderByNum
        {
            get { return _OrderByNum; }
            set { _OrderByNum = value; }
        }

        public string MarkID
        {
            get
            {
                return _MarkID;
            }
            set
            {
                // String != compares text ordinally, so assigning an equal string built elsewhere
                // is silent, while switching between null and "" still notifies.
                if (value != _MarkID)
                {
                    _MarkID = value;
                    // The name passed must match the property name exactly, because bindings pick
                    // the changed property by this text; a mismatch leaves the bound view showing
                    // the old value.
                    NotifyPropertyChanged("MarkID");
                }
            }
        }

        public string MarkUrl {
            get
            {
                return _MarkUrl;
            }
            set
            {
                if (value != _MarkUrl)
                {
                    _MarkUrl = value;
                    NotifyPropertyChanged("MarkUrl");
                }
            }
        }

        public string CreateDate
        {
            get
            {
                return _CreateDate;
            }
            set
            {
                if (value != _CreateDate)
                {
                    _CreateDate = value;
                    NotifyPropertyChanged("CreateDate");
                }
            }
        }

        public string FileID
        {
            get
            {
                return _FileID;
            }
            set
            {
                if (value != _FileID)
                {
                    _FileID = value;
                    NotifyPropertyChanged("FileID");
                }
            }
        }

        public string Size
        {
            get
            {
                return _Size;
            }
            set
            {
                if (value != _Size)
                {
                    _Size = value;
                    NotifyPropertyChanged("Size");
                }
            }
        }

        public string TypeUrl
        {
            get
            {
                return _TypeUrl;
            }
            set
            {
                if (value != _TypeUrl)
                {
                    _TypeUrl = value;
                    NotifyPropertyChanged("TypeUrl");
                }
            }
        }

        public string TypeStr
        {
            get
            {
                return _TypeStr;
            }
            set
            {
                if (value != _TypeStr)
                {
                    _TypeStr = value;
                    NotifyPropertyChanged("TypeStr");
                }
            }
        }
        public string FileName
        {
            get
            {
                return _FileName;
            }
            set
            {
                if (value != _FileName)
                {
                    _FileName = value;
                    NotifyPropertyChanged("FileName");
                }
            }
        }
        public string GroupDate
        {
            get
            {
                return _GroupDate;
            }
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
        /// IsFolder starts false, so setting false on a new item raises no event; only the first
        /// true does.
        /// </summary>
        public bool IsFolder
        {
            get
            {
                return _IsFolder;
            }
            set
            {
                if (value != _IsFolder)
                {
                    _IsFolder = value;
                    NotifyPropertyChanged("IsFolder");
                }
            }
        }

        /// <summary>
        /// Subscribers are typically the bindings of whatever list shows the item; each gets this
        /// item as sender.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscriber the delegate is null, and invoking it would throw a
            // NullReferenceException, so the event is raised only when a handler is attached.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
