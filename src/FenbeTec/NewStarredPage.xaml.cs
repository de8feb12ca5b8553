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
        private int _OrderByNum;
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
                if (value != _MarkID)
                {
                    _MarkID = value;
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

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
    public class SharesViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<SpaceListItem> Items { get; private set; }
        public bool IsDataLoaded { get; private set; }
        public SharesViewModel()
        {
            Items = new ObservableCollection<SpaceListItem>();
        }

        public IEnumerable LoadData(IEnumerable sycndata)
        {
            Items.Clear();
            String MarkUrl;
            String MarkID;
            CommonFactory cf;
            List<String> lsext;

            foreach (XElement el in sycndata)
            {
                MarkUrl = "";
                MarkID = "";
                cf = new CommonFactory();
                if (el.Element("marks") != null)
                {
                    if (el.Element("marks").Value != "")
                    {
                        MarkID = "1";
                        MarkUrl = "/FenbeTec;component/Images/icon_star_on.png";
                    }
                    else
                    {
                        MarkID = "0";
                        MarkUrl = "/FenbeTec;component/Images/icon_star_off.png";
                    }
                }
                else
                {
                    MarkID = "0";
                    MarkUrl = "/FenbeTec;component/Images/icon_star_off.png";
                }


                if ((el.Element("isfolder").Value) == "1")
                {
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("size").Value)),
                        FolderName = (el.Element("rawentryname").Value),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = MarkUrl,
                        MarkID = MarkID,
                        IsFolder = true
                    });
                }
                else
                {

                    lsext = cf.chkSnycType(el.Element("rawentryname").Value);

                    double size = Convert.ToDouble(el.Element("size").Value) / 1024;

                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("size").Value)),
                        FolderName = (el.Element("rawentryname").Value),
                        TypeStr = lsext[0],
                        TypeUrl = lsext[1],
                        MarkUrl = MarkUrl,
                        MarkID = MarkID,
                        IsFolder = false
                    });

                }
            }

            this.IsDataLoaded = true;

            return Items;
        }

        public IEnumerable FolderBrowseLoadData(IEnumerable sycndata)
        {
            Items.Clear();
            String gStrContextdisplay;
            Byte[] gByteContextdisplay;
            String MarkUrl;

            CommonFactory cf;
            List<String> lsext;

            foreach (XElement el in sycndata)
            {
                gStrContextdisplay = el.Element("display").Value;
                gByteContextdisplay = Convert.FromBase64String(gStrContextdisplay);
                System.Text.Encoding.UTF8.GetString(gByteContextdisplay, 0, gByteContextdisplay.Length);


                MarkUrl = "";
                cf = new CommonFactory();

                if (el.Element("markid").Value == "1")
                {
                    MarkUrl = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    MarkUrl = "/FenbeTec;component/Images/icon_star_off.png";
                }
                

                if (el.Name.LocalName.Equals("folder"))
                {
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("treesize").Value)),
                        FolderName =  System.Text.Encoding.UTF8.GetString(gByteContextdisplay, 0, gByteContextdisplay.Length),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = MarkUrl,
                        MarkID = el.Element("markid").Value,
                        IsFolder = true
                    });
                }
                else
                {
                    lsext = cf.chkSnycType(System.Text.Encoding.UTF8.GetString(gByteContextdisplay, 0, gByteContextdisplay.Length));

                    double size = Convert.ToDouble(el.Element("size").Value) / 1024;

                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("size").Value)),
                        FolderName = System.Text.Encoding.UTF8.GetString(gByteContextdisplay, 0, gByteContextdisplay.Length),
                        TypeStr = lsext[0],
                        TypeUrl = lsext[1],
                        MarkUrl = MarkUrl,
                        MarkID = el.Element("markid").Value,
                        IsFolder = false
                    });
                }
            }

            this.IsDataLoaded = true;

            return Items;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged(String propertyName)
        {

            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }

        }
    }
}
