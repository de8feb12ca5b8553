/*
 * Turns a sequence of XML elements that describe folders and files into display rows kept in one
 * observable collection. LoadData clears that collection and decodes each element's Base64 display
 * text as UTF-8. It then chooses a star icon from markid and adds a SpaceListItem whose size text,
 * and for files the type label and icon, come from CommonFactory. Finally it marks the data as
 * loaded and returns the same collection.
 */
using FenbeTec.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Xml.Linq;
using System.Collections;

namespace FenbeTec
{
    public class BackUpDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor. LoadData clears and refills it instead of replacing it,
        /// so anything holding this reference sees the new rows through collection-change
        /// notifications.
        /// </summary>
        public ObservableCollection<SpaceListItem> Items { get;private set; }

        /// <summary>
        /// Becomes true only after a LoadData call gets through every element. An exception partway
        /// through leaves it as it was.
        /// </summary>
        public bool IsDataLoaded
        {
            get;
            private set;
        }
        Token _token = new Token();
        public BackUpDataViewModel()
        {
            this.Items = new ObservableCollection<SpaceListItem>();
        }
        /// <summary>
        /// Every item must be an XElement, or the foreach cast throws. Each element needs display,
        /// markid, id and createdtime children, plus treesize for folders or size for files; a
        /// missing child throws. Empty input still clears Items and sets IsDataLoaded.
        /// </summary>
        public IEnumerable LoadData(IEnumerable syncdata)
        {
            Items.Clear();
            foreach (XElement sitem in syncdata)
            {
                byte[] bytes = System.Convert.FromBase64String(sitem.Element("display").Value);
                String strView = Encoding.UTF8.GetString(bytes, 0, bytes.Length);

                String markUrl = "";

                CommonFactory commfactory = new CommonFactory();

                // Only the exact text "1" gives the filled star. Any other value, such as "0" or
                // an empty string, gives the empty star.
                if (sitem.Element("markid").Value == "1")
                {
                    markUrl = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    markUrl = "/FenbeTec;component/Images/icon_star_off.png";
                }
                // Only elements named "folder" become folder rows sized by treesize. Every other
                // element name is handled as a file.
                if (sitem.Name.LocalName.Equals("folder"))
                {
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = sitem.Element("id").Value,
                        CreateDate = Convert.ToDateTime(sitem.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = commfactory.ConvertSize(Convert.ToDecimal(sitem.Element("treesize").Value)),
                        FolderName = Encoding.UTF8.GetString(bytes, 0, bytes.Length),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = markUrl,
                        MarkID = sitem.Element("markid").Value,
                        IsFolder = true

                    });
                }
                else
                {
                    // The result is indexed below, so it must hold at least two entries: the type
                    // label first, then the icon path.
                    List<string> filetype = commfactory.chkSyncType(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
                    double _fileSize = Convert.ToDouble(sitem.Element("size").Value) / 1024;

                    Items.Add(new SpaceListItem()
                    {
                        FolderID = sitem.Element("id").Value,
                        CreateDate = Convert.ToDateTime(sitem.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = commfactory.ConvertSize(Convert.ToDecimal(sitem.Element("size").Value)),
                        FolderName = Encoding.UTF8.GetString(bytes, 0, bytes.Length),
                        TypeStr = filetype[0],
                        TypeUrl = filetype[1],
                        MarkUrl = markUrl,
                        MarkID = sitem.Element("markid").Value,
                        IsFolder = false

                    });
                }
            }
            this.IsDataLoaded = true;
            return Items;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the event into a local means a subscriber removed between the null check and the
        /// call cannot cause a null invocation.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

    }
}
