/*
 * Turns XML listings from the storage server into SpaceListItem rows held in one
 * ObservableCollection that the UI can bind to. The two loaders read two listing shapes. LoadData
 * uses an isfolder flag, a marks element and the raw entry name, while FolderBrowseLoadData tells
 * folders apart by element name, reads a markid value and decodes a Base64 display name. Each
 * loader clears Items first, so the collection holds only the latest listing, and it returns that
 * same collection. IsDataLoaded turns true only after a loader finishes its whole loop.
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
    public class SharesViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once in the constructor and afterwards only cleared and refilled, so bindings to
        /// this collection stay valid across reloads.
        /// </summary>
        public ObservableCollection<SpaceListItem> Items { get; private set; }
        /// <summary>
        /// Set only after a loader's loop ends. If parsing throws midway, it keeps its earlier
        /// value while Items holds just the rows added so far.
        /// </summary>
        public bool IsDataLoaded { get; private set; }
        public SharesViewModel()
        {
            Items = new ObservableCollection<SpaceListItem>();
        }

        /// <summary>
        /// Each entry is cast to XElement, so any other item in the sequence throws. The elements
        /// isfolder, id, createdtime, size and rawentryname must all exist, because a missing one
        /// throws NullReferenceException on .Value.
        /// </summary>
        public IEnumerable LoadData(IEnumerable syncdata)
        {
            Items.Clear();
            String MarkUrl;
            String MarkID;
            CommonFactory cf;
            List<String> lsext;

            foreach (XElement el in syncdata)
            {
                MarkUrl = "";
                MarkID = "";
                // A new CommonFactory is made for each entry. It supplies the size text and, for
                // files, the type label and icon.
                cf = new CommonFactory();
                // An entry is starred only when marks exists and has text: any text gives MarkID
                // "1" and the filled star, while an empty or absent marks gives "0" and the empty
                // star.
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


                // Only the exact text "1" makes a folder; any other value, such as "0" or "true",
                // is listed as a file.
                if (el.Element("isfolder").Value == "1")
                {
                    // createdtime is parsed with the current culture and rewritten in a fixed
                    // form, for example 2014-03-05 14:07:09. The raw size text is passed to
                    // ConvertSize as a decimal.
                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("size").Value)),
                        FolderName = el.Element("rawentryname").Value,
                        TypeStr = "FOLDER",
                        TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                        MarkUrl = MarkUrl,
                        MarkID = MarkID,
                        IsFolder = true
                    });
                }
                else
                {

                    // chkSyncType works from the file name. Item 0 of its list becomes the type
                    // label and item 1 the icon path, so the list must hold at least two items.
                    lsext = cf.chkSyncType(el.Element("rawentryname").Value);

                    double size = Convert.ToDouble(el.Element("size").Value) / 1024;

                    Items.Add(new SpaceListItem()
                    {
                        FolderID = el.Element("id").Value,
                        CreateDate = Convert.ToDateTime(el.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = cf.ConvertSize(Convert.ToDecimal(el.Element("size").Value)),
                        FolderName = el.Element("rawentryname").Value,
                        TypeStr = lsext[0],
                        TypeUrl = lsext[1],
                        MarkUrl = MarkUrl,
                        MarkID = MarkID,
                        IsFolder = false
                    });

                }
            }

            this.IsDataLoaded = true;

            // Returns the live collection itself, so later loads change what earlier callers hold.
            return Items;
        }

        /// <summary>
        /// Here the entry type comes from the element's local name: only &lt;folder&gt; elements
        /// become folders, and every other name becomes a file. Folder sizes come from treesize and
        /// file sizes from size.
        /// </summary>
        public IEnumerable FolderBrowseLoadData(IEnumerable syncdata)
        {
            Items.Clear();
            String gStrContextdisplay;
            Byte[] gByteContextdisplay;
            String MarkUrl;

            CommonFactory cf;
            List<String> lsext;

            foreach (XElement el in syncdata)
            {
                // display holds the entry name as Base64 of UTF-8 bytes; for example, "Zm9v"
                // decodes to the bytes of "foo". Text that is not valid Base64 throws
                // FormatException and ends the loop.
                gStrContextdisplay = el.Element("display").Value;
                gByteContextdisplay = Convert.FromBase64String(gStrContextdisplay);


                MarkUrl = "";
                cf = new CommonFactory();

                // Only markid "1" shows the filled star, but MarkID keeps the raw markid text, so
                // a value like "2" shows the empty star while MarkID stays "2".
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
                    // The file type is worked out from the decoded display name, not from the raw
                    // Base64 text.
                    lsext = cf.chkSyncType(System.Text.Encoding.UTF8.GetString(gByteContextdisplay, 0, gByteContextdisplay.Length));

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
        /// <summary>
        /// Copies the event to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a null invocation.
        /// </summary>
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
