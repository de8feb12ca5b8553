/*
 * Turns XML folder-listing entries into SpaceListItem rows held in one observable collection for
 * list binding. LoadData clears and rebuilds the collection from folder and file elements, while
 * OffsetAddData appends folder elements only and leaves existing rows in place. Both decode each
 * base64 display name as UTF-8, pick a star icon from markid, and reformat the creation time and
 * size. Both return the same Items instance, so a caller can bind the result directly as an
 * ItemsSource. IsDataLoaded becomes true after either load.
 */
namespace FenbeTec
{
    using FenbeTec.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Text;
    using System.Xml.Linq;
    public class MySyncFolderViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        //單一筆子檔名資訊
        private SpaceListItem _SpaceListItem;

        /// <summary>
        /// Created once in the constructor and afterwards only cleared or appended to. A control
        /// bound to it therefore sees later loads through collection-change notifications rather
        /// than through a new reference.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<SpaceListItem> Items { get; private set; }
        public bool IsDataLoaded
        {
            get; private set;
        }
        public MySyncFolderViewModel()
        {


            this.Items = new ObservableCollection<SpaceListItem>();
        }

        /// <summary>
        /// Appends without clearing. Entries whose element name is not "folder" are skipped, so
        /// files never reach the list through this path. Every entry still needs display and markid
        /// children, because the name is decoded and the mark read before the folder test.
        /// </summary>
        public System.Collections.IEnumerable OffsetAddData(System.Collections.IEnumerable adddata)
        {

            foreach (XElement entry in adddata)
            {
                string DecodeName = entry.Element("display").Value;
                // The display text is base64, and the decoded bytes are read as UTF-8 further
                // down. Malformed base64 throws FormatException here.
                byte[] bytes = Convert.FromBase64String(DecodeName);

                string MarkIconUrl = "";
                CommonFactory commfactory = new CommonFactory();
                // Only the exact string "1" counts as starred. Any other markid, including an
                // empty one, gets the off icon.
                if (entry.Element("markid").Value == "1")
                {
                    MarkIconUrl = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    MarkIconUrl = "/FenbeTec;component/Images/icon_star_off.png";
                }
                if (entry.Name.LocalName.Equals("folder"))
                {
                    this.Items.Add(new SpaceListItem()
                    {
                        FolderID = entry.Element("id").Value,
                        CreateDate = Convert.ToDateTime(entry.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = commfactory.ConvertSize(Convert.ToDecimal(entry.Element("treesize").Value)),
                        FolderName = Encoding.UTF8.GetString(bytes, 0, bytes.Length),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = MarkIconUrl,
                        MarkID=entry.Element("markid").Value,
                        IsFolder = true
                    });
                }
            }
            this.IsDataLoaded = true;
            return this.Items;
        }

        /// <summary>
        /// Clears first, so the result reflects only this call's entries. Folders take their size
        /// from treesize and other entries from size. Every child read through Element(...).Value
        /// must exist, or the loop throws partway and the collection keeps the rows added so far.
        /// </summary>
        public System.Collections.IEnumerable LoadData(System.Collections.IEnumerable syncdata)
        {
           
            this.Items.Clear();
            foreach (XElement entry in syncdata)
            {
                string DecodeName = entry.Element("display").Value;
                byte[] bytes = Convert.FromBase64String(DecodeName);
                string MarkIconUrl = "";
                CommonFactory commfactory = new CommonFactory();
                if (entry.Element("markid").Value == "1")
                {
                    MarkIconUrl = "/FenbeTec;component/Images/icon_star_on.png";
                }
                else
                {
                    MarkIconUrl = "/FenbeTec;component/Images/icon_star_off.png";
                }
                if (entry.Name.LocalName.Equals("folder"))
                {
                    this.Items.Add(new SpaceListItem()
                    {
                        FolderID = entry.Element("id").Value,
                        CreateDate = Convert.ToDateTime(entry.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = commfactory.ConvertSize(Convert.ToDecimal(entry.Element("treesize").Value)),
                        FolderName = Encoding.UTF8.GetString(bytes, 0, bytes.Length),
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = MarkIconUrl,
                        MarkID=entry.Element("markid").Value,
                        IsFolder = true
                    });
                }
                else
                {
                    // chkSyncType receives the decoded file name. Its result is indexed as [0] for
                    // the type label and [1] for the icon path, so it must return at least two
                    // strings.
                    List<string> filetype = commfactory.chkSyncType(Encoding.UTF8.GetString(bytes, 0, bytes.Length));
                    Double sizedouble = Convert.ToDouble(entry.Element("size").Value) / 1024;
                    this.Items.Add(new SpaceListItem()
                    {
                        FolderID = entry.Element("id").Value,
                        CreateDate = Convert.ToDateTime(entry.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = commfactory.ConvertSize(Convert.ToDecimal(entry.Element("size").Value)),
                        FolderName = Encoding.UTF8.GetString(bytes, 0, bytes.Length),
                        TypeStr = filetype[0],
                        TypeUrl = filetype[1],
                        MarkUrl = MarkIconUrl,
                        MarkID = entry.Element("markid").Value,
                        IsFolder = false
                    });
                }
            }
            this.IsDataLoaded = true;
            return this.Items;
        }

        /// <summary>
        /// Items must hold at least one row, or indexing [0] throws. The method sets the off-star
        /// icon on the first row and raises PropertyChanged named MarkUrl from this view model.
        /// </summary>
        public void ChangMark()
        {
           
            this.Items[0].MarkUrl = "/FenbeTec;component/Images/icon_star_off.png";
            NotifyPropertyChanged("MarkUrl");
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // Used to notify that a value has been changed.
        private void NotifyPropertyChanged(string propertyName)
        {
            // Without subscribers the event field is null, and invoking it would throw, so raising
            // is skipped.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
