// Part of the in-process stand-in for the WebStorage client library and its service:
// the info relay (browse and change folders and files, stars, share codes, recent changes).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api
{
    public class InfoRelay : BaseApi
    {
        public InfoRelay(string url) : base(url) { }

        /// <summary>Lists a folder: folders first, then files, ordered by <paramref name="sortBy"/>
        /// (2 name descending, 3 newest first, anything else name ascending). Everything is on page 1.
        /// Unknown id or a file id: 218.</summary>
        public void FolderBrowse(string token, string userId, string folderId, int pageNo, int sortBy, int sortDirection)
        {
            Answer("browse", s =>
            {
                string user = s.UserOf(token);
                StoreNode folder = s.FolderOf(user, folderId);
                string parentId = folder.Parent.Length == 0 ? CloudStore.CollectionRoot : folder.Parent;
                StoreNode parent = s.Find(user, parentId);
                List<StoreNode> children = s.Children(user, folder.Id).ToList();
                IEnumerable<StoreNode> folders = children.Where(n => n.IsFolder), files = children.Where(n => !n.IsFolder);
                if (sortBy == 3) { folders = CloudStore.NewestFirst(folders); files = CloudStore.NewestFirst(files); }
                else { folders = CloudStore.ByName(folders, sortBy == 2); files = CloudStore.ByName(files, sortBy == 2); }
                List<StoreNode> shown = pageNo <= 1 ? folders.Concat(files).ToList() : new List<StoreNode>();
                return new object[]
                {
                    new XElement("parentfolder", new XElement("id", parentId),
                        new XElement("display", CloudStore.Base64(parent != null ? parent.Name : ""))),
                    new XElement("page",
                        new XElement("pageno", pageNo < 1 ? 1 : pageNo), new XElement("pagesize", 1000),
                        new XElement("totalcount", children.Count), new XElement("hasnextpage", 0)),
                    shown.Select(n => new XElement(n.IsFolder ? "folder" : "file",
                        new XElement("id", n.Id),
                        new XElement("display", CloudStore.Base64(n.Name)),
                        new XElement("createdtime", CloudStore.LongTime(n.Created)),
                        new XElement("treesize", s.TreeSize(n)),
                        new XElement("size", s.TreeSize(n)),
                        new XElement("markid", n.Starred ? "1" : "0"))),
                };
            });
        }

        /// <summary>Creates a folder. Unknown parent: 218; name taken in that folder: 214.</summary>
        public void FolderCreate(string token, string userId, string parentFolderId, string name)
        {
            Answer("create", s => new XElement("id", s.CreateFolder(s.UserOf(token), parentFolderId, name).Id));
        }

        /// <summary>Renames (plain name). Unknown id: 218; name taken: 214; system folder: 226.</summary>
        public void FolderRename(string token, string userId, string folderId, string newName)
        {
            Answer("rename", s => { s.Rename(s.UserOf(token), folderId, newName); return null; });
        }

        public void FileRename(string token, string userId, string fileId, string newName)
        {
            Answer("rename", s => { s.Rename(s.UserOf(token), fileId, newName); return null; });
        }

        /// <summary>Removes a folder with everything in it, or a file when given a file id.</summary>
        public void FolderRemove(string token, string userId, string folderId)
        {
            Answer("remove", s => { s.Remove(s.UserOf(token), folderId); return null; });
        }

        public void FileRemove(string token, string userId, string fileId)
        {
            Answer("remove", s => { s.Remove(s.UserOf(token), fileId); return null; });
        }

        /// <summary>markId "1" stars the entry, anything else clears the star (found by id, whatever isFolder says).</summary>
        public void FsentrySetEntryMark(string token, string userId, bool isFolder, string entryId, string markId)
        {
            Answer("setentrymark", s => { s.SetStar(s.UserOf(token), entryId, markId == "1"); return null; });
        }

        /// <summary>Makes (or returns) the entry's share code; answers it as sharecode and as the last segment of uri.</summary>
        public void FsentryGetSharecode(string token, string userId, bool isFolder, string entryId, string s)
        {
            Answer("getsharecode", store =>
            {
                string code = store.ShareCode(store.UserOf(token), entryId);
                return new[] { new XElement("sharecode", code), new XElement("uri", CloudStore.ShareUriPrefix + code) };
            });
        }

        public void FsentryDeleteSharecode(string token, string userId, bool isFolder, string entryId)
        {
            Answer("deletesharecode", s => { s.Unshare(s.UserOf(token), entryId); return null; });
        }

        /// <summary>Every entry that has a share code, folders first, by name.</summary>
        public void FolderGetSharedFolderList(string token, string userId)
        {
            Answer("getsharedentries", s =>
            {
                List<StoreNode> shared = s.All(s.UserOf(token)).Where(n => n.ShareCode != null).ToList();
                return CloudStore.ByName(shared, false).OrderBy(n => n.IsFolder ? 0 : 1).Select(n => new XElement("entry",
                    new XElement("id", n.Id),
                    new XElement("parent", n.Parent),
                    new XElement("isfolder", n.IsFolder ? "1" : "0"),
                    new XElement("rawentryname", n.Name),
                    new XElement("createdtime", CloudStore.LongTime(n.Created)),
                    new XElement("size", s.TreeSize(n)),
                    n.Starred ? new XElement("marks", "1") : null));
            });
        }

        /// <summary>The newest changed files (at most <paramref name="top"/>) below the comma-separated root folders.</summary>
        public void GetLatestChangeFiles(string token, string userId, string top, string targetRoots, string sortDirection)
        {
            Answer("latestchangefiles", s =>
            {
                string user = s.UserOf(token);
                HashSet<string> roots = new HashSet<string>((targetRoots ?? "").Split(',').Select(r => r.Trim()).Where(r => r.Length > 0));
                IEnumerable<StoreNode> files = CloudStore.NewestFirst(s.All(user).Where(n => !n.IsFolder && s.IsUnder(n, roots)));
                int max = CloudStore.ToInt(top, 0);
                if (max > 0) files = files.Take(max);
                return files.Select(n => new XElement("entry",
                    new XElement("id", n.Id),
                    new XElement("parent", n.Parent),
                    new XElement("isfolder", "0"),
                    new XElement("rawentryname", n.Name),
                    new XElement("display", CloudStore.Base64(n.Name)),
                    new XElement("time", CloudStore.ShortTime(n.Modified)),
                    new XElement("createdtime", CloudStore.LongTime(n.Created)),
                    new XElement("size", n.Size),
                    new XElement("markid", n.Starred ? "1" : "0"),
                    n.Starred ? new XElement("marks", "1") : null)).ToList();
            });
        }
    }
}
