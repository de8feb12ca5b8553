/*
 * Turns XML entries from a sync listing into StarredItem rows in an observable Items collection
 * for binding. Three loaders read different element layouts. LoadDataFile and LoadDataFolder read
 * a marks element, a 14-digit time stamp and a raw name. LoadData reads a Base64 display name,
 * markid and createdtime, and chooses folder or file from each element's name. LoadDataFolder and
 * LoadData clear Items first, but LoadDataFile appends, so files can follow a folder load. Each
 * loader sets IsDataLoaded and returns the same Items collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Linq;
using System;
using FenbeTec.Model;
using System.Collections;

namespace FenbeTec
{
	public class StarredViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Set to true by every loader and never reset here.
		/// </summary>
		public bool IsDataLoaded
		{
			get;
			private set;
		}
		private StarredItem _SpaceListItem;
        /// <summary>
        /// Used only by LoadDataFolder, which passes each parsed time to LastChangeTime to get the
        /// row's GroupDate.
        /// </summary>
        private CommonFactory _comm = new CommonFactory();
        	public StarredViewModel()
        	{
            		this.Items = new ObservableCollection<StarredItem>();
        	}
	        public ObservableCollection<StarredItem> Items
        	{
	            get;
	            private set;
        	}

	        /// <summary>
	        /// Appends one file row per entry without clearing Items. Every entry needs id,
	        /// rawentryname, time and size elements, or reading Value throws; only marks may be
	        /// absent.
	        /// </summary>
	        public IEnumerable LoadDataFile(IEnumerable syncdata)
        	{
            		foreach (XElement entry in syncdata)
            		{
                		string gmarks = "";
                		string gmarkType = "";
                		CommonFactory comm = new CommonFactory();

				// A present marks element gives the starred icon and keeps its text as MarkID. A
				// missing one gives the unstarred icon and MarkID 0.
				if (entry.Element("marks") != null)
				{
					gmarks = entry.Element("marks").Value;
					gmarkType = "/FenbeTec;component/Images/icon_star_on.png";
				}
				else
				{
					gmarks = "0";
					gmarkType = "/FenbeTec;component/Images/icon_star_off.png";
				}
                		// The name-based type lookup returns a list whose first entry becomes
                		// TypeStr and whose second becomes TypeUrl.
                		List<string> t = comm.chkSyncType(entry.Element("rawentryname").Value);
                		string gtime = entry.Element("time").Value;
                		// Rewrites a stamp laid out as YYYYMMDDhhmmss into YYYY/MM/DD hh:mm:ss so
                		// Convert.ToDateTime can parse it. A stamp shorter than 14 characters
                		// makes Substring throw.
                		gtime = gtime.Substring(0, 4) + "/" + gtime.Substring(4, 2) + "/" + gtime.Substring(6, 2) + " " + gtime.Substring(8, 2) + ":" + gtime.Substring(10, 2) + ":" + gtime.Substring(12, 2);
                		DateTime dt = Convert.ToDateTime(gtime);
               	 		Double gsize = Convert.ToDouble(entry.Element("size").Value) / 1024;
                		this.Items.Add(new StarredItem
                		{
                    			FileID = entry.Element("id").Value,
                    			CreateDate = dt.ToString("yyyy/MM/dd HH:mm:ss"),
                    			Size = comm.ConvertSize(Convert.ToDecimal(entry.Element("size").Value)),
                    			FileName = entry.Element("rawentryname").Value,
                    			TypeStr = t[0],
                    			TypeUrl = t[1],
                    			MarkUrl = gmarkType,
                    			MarkID = gmarks,
                    			IsFolder = false
                		});
            		}
            		this.IsDataLoaded = true;
            		return this.Items;
        	}

        	/// <summary>
        	/// Parses entries the same way as LoadDataFile, but clears Items first. Every row is
        	/// marked as a folder with the folder icon, and each gets a GroupDate derived from its
        	/// parsed time.
        	/// </summary>
        	public IEnumerable LoadDataFolder(IEnumerable syncdata)
        	{
            		this.Items.Clear();
            		foreach (XElement entry in syncdata)
            		{
                		string gmarks = "";
                		string gmarkType = "";
                		CommonFactory comm = new CommonFactory();

				if (entry.Element("marks") != null)
				{
					gmarks = entry.Element("marks").Value;
					gmarkType = "/FenbeTec;component/Images/icon_star_on.png";
				}
				else
				{
					gmarks = "0";
					gmarkType = "/FenbeTec;component/Images/icon_star_off.png";
				}
                		List<string> t = comm.chkSyncType(entry.Element("rawentryname").Value);
                		string gtime = entry.Element("time").Value;
                		gtime = gtime.Substring(0, 4) + "/" + gtime.Substring(4, 2) + "/" + gtime.Substring(6, 2) + " " + gtime.Substring(8, 2) + ":" + gtime.Substring(10, 2) + ":" + gtime.Substring(12, 2);
                		DateTime dt = Convert.ToDateTime(gtime);
                		string LastDate = _comm.LastChangeTime(dt);
                		Double gsize = Convert.ToDouble(entry.Element("size").Value) / 1024;
                		this.Items.Add(new StarredItem
                		{
                    			FileID = entry.Element("id").Value,
                    			CreateDate = dt.ToString("yyyy/MM/dd HH:mm:ss"),
					GroupDate = LastDate,
                    			Size = comm.ConvertSize(Convert.ToDecimal(entry.Element("size").Value)),
                    			FileName = entry.Element("rawentryname").Value,
                    			TypeStr = "FOLDER",
					TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                    			MarkUrl = gmarkType,
                    			MarkID = gmarks,
                    			IsFolder = true
                		});
            		}
            		this.IsDataLoaded = true;
            		return this.Items;
        	}

	        public event PropertyChangedEventHandler PropertyChanged;
        	private void NotifyPropertyChanged(string propertyName)
        	{
	            PropertyChangedEventHandler handler = this.PropertyChanged;
        	    if (handler != null)
        	    {
            	        handler(this, new PropertyChangedEventArgs(propertyName));
       	   	}
        	}

        	/// <summary>
        	/// Replaces Items with rows built from folder and file elements. Each element needs
        	/// display, markid, id and createdtime; folders also need treesize, and files need
        	/// size.
        	/// </summary>
        	public IEnumerable LoadData(IEnumerable syncdata)
        	{
        		this.Items.Clear();
			foreach (XElement entry in syncdata)
			{
				string gname = entry.Element("display").Value;
				// The display element holds the name as Base64 of UTF-8 bytes. It is decoded here
				// and then used as FileName and for the type lookup. Malformed Base64 makes
				// FromBase64String throw a FormatException.
				byte[] decbuff = Convert.FromBase64String(gname);
				// Convert to utf - 8 string
				string result_string = System.Text.Encoding.UTF8.GetString(decbuff, 0, decbuff.Length);
				
				string gmarkType = "";
				CommonFactory comm = new CommonFactory();
				// Only a markid of exactly 1 shows the starred icon; any other value shows the
				// unstarred one. The raw value is kept as MarkID either way.
				if (entry.Element("markid").Value ==  "1")
				{
					gmarkType = "/FenbeTec;component/Images/icon_star_on.png";
				}
				else
				{
					gmarkType = "/FenbeTec;component/Images/icon_star_off.png";
				}
				// The element's local name picks the branch. Folder rows take their size from
				// treesize; every other element is treated as a file and sized from size.
				if (entry.Name.LocalName.Equals("folder"))
				{
                			this.Items.Add(new StarredItem
                			{
                    				FileID = entry.Element("id").Value,
                    				CreateDate = Convert.ToDateTime(entry.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
                    				Size = comm.ConvertSize(Convert.ToDecimal(entry.Element("treesize").Value)),
                    				FileName = System.Text.Encoding.UTF8.GetString(decbuff, 0, decbuff.Length),
                    				TypeStr = "FOLDER",
						TypeUrl = "/FenbeTec;component/Images/icon_folder.png",
                    				MarkUrl = gmarkType,
                    				MarkID = entry.Element("markid").Value,
						IsFolder = true
                			});					
				}
				else
				{
                			List<string> t = comm.chkSyncType(System.Text.Encoding.UTF8.GetString(decbuff, 0, decbuff.Length));
               	 			Double gsize = Convert.ToDouble(entry.Element("size").Value) / 1024;
	                		this.Items.Add(new StarredItem
	                		{
	                    			FileID = entry.Element("id").Value,
	                    			CreateDate = Convert.ToDateTime(entry.Element("createdtime").Value).ToString("yyyy-MM-dd HH:mm:ss"),
	                    			Size = comm.ConvertSize(Convert.ToDecimal(entry.Element("size").Value)),
	                    			FileName = System.Text.Encoding.UTF8.GetString(decbuff, 0, decbuff.Length),
	                    			TypeStr = t[0],
						TypeUrl = t[1],
	                    			MarkUrl = gmarkType,
	                    			MarkID = entry.Element("markid").Value,
                        			IsFolder = false
	                		});
                		}
            		}
            		this.IsDataLoaded = true;
                	return this.Items;
        	}
    }
}
