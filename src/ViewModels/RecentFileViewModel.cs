/*
 * Turns the server's sync entries into RecentItem groups, keyed by the text that
 * CommonFactory.LastChangeTime gives for each entry's change time. Groups and the items within
 * them keep the order in which the entries arrive.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace FenbeTec.ViewModels
{
    /// <summary>
    /// 最近檔案，依變更時間分組
    /// </summary>
    public class RecentFileViewModel
    {
        private CommonFactory _comm = new CommonFactory();

        /// <summary>
        /// Each entry must have rawentryname, time, id and size elements; a missing one throws a
        /// NullReferenceException at .Value and the whole load fails.
        /// </summary>
        public List<Group<RecentItem>> LoadData(IEnumerable<XElement> syncdata)
        {
            List<Group<RecentItem>> groups = new List<Group<RecentItem>>();
            foreach (XElement entry in syncdata)
            {
                List<string> t = _comm.chkSyncType(entry.Element("rawentryname").Value);
                string gtime = entry.Element("time").Value;
                // The time text must hold at least 14 digits laid out as year(4) month(2) day(2)
                // hour(2) minute(2) second(2); it is rebuilt as "yyyy/MM/dd HH:mm:ss", and
                // anything shorter throws ArgumentOutOfRangeException.
                gtime = gtime.Substring(0, 4) + "/" + gtime.Substring(4, 2) + "/" + gtime.Substring(6, 2) + " " + gtime.Substring(8, 2) + ":" + gtime.Substring(10, 2) + ":" + gtime.Substring(12, 2);
                // Convert.ToDateTime parses with the current culture, so the slash-separated form
                // must be readable there.
                DateTime dt = Convert.ToDateTime(gtime);
                // An entry counts as starred only when a marks element exists and is non-empty;
                // its text then becomes MarkID, otherwise MarkID is "0".
                bool star = entry.Element("marks") != null && entry.Element("marks").Value != "";
                RecentItem item = new RecentItem
                {
                    FileID = entry.Element("id").Value,
                    CreateDate = dt.ToString("yyyy/MM/dd HH:mm:ss"),
                    GroupDate = _comm.LastChangeTime(dt),
                    Size = _comm.ConvertSize(Convert.ToDecimal(entry.Element("size").Value)),
                    FileName = entry.Element("rawentryname").Value,
                    TypeStr = t[0],
                    TypeUrl = t[1],
                    MarkUrl = star ? "/FenbeTec;component/Images/icon_star_on.png" : "/FenbeTec;component/Images/icon_star_off.png",
                    MarkID = star ? entry.Element("marks").Value : "0"
                };
                // Groups are matched by exact title text with a linear search, so an entry joins
                // an earlier group of the same title even when other groups came in between.
                Group<RecentItem> group = groups.Find(g => g.Title == item.GroupDate);
                if (group == null)
                {
                    group = new Group<RecentItem>(item.GroupDate, new List<RecentItem>());
                    groups.Add(group);
                }
                group.Items.Add(item);
            }
            return groups;
        }
    }
}
