// Part of the in-process stand-in for the WebStorage client library and its service:
// the search server (search by name, kind and extension; starred entries).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Com.Webstorage.Api.Entity;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api
{
    public class SearchServer : BaseApi
    {
        public SearchServer(string url) : base(url) { }

        /// <summary>Entries whose name contains <paramref name="keyword"/> (any case; "" = all): folders for FOLDER,
        /// files for FILE and POINT, files limited to the space-separated <paramref name="extensions"/> ("" = any).
        /// Newest first when the keyword is empty, else by name; then offset and count. System folders and saved searches are left out.</summary>
        public void sqlQuery(string token, string userId, string keyword, string count, string offset, FullTextSqlQueryRequest.KIND kind, string extensions)
        {
            Answer("fulltextquery", s =>
            {
                string key = (keyword ?? "").Trim();
                HashSet<string> exts = new HashSet<string>(
                    (extensions ?? "").Split(new[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.TrimStart('.')),
                    StringComparer.OrdinalIgnoreCase);
                bool folders = kind == FullTextSqlQueryRequest.KIND.FOLDER;
                IEnumerable<StoreNode> found = s.Searchable(s.UserOf(token)).Where(n =>
                    n.IsFolder == folders
                    && (key.Length == 0 || n.Name.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0)
                    && (n.IsFolder || exts.Count == 0 || exts.Contains(Extension(n.Name))));
                found = key.Length == 0 ? CloudStore.NewestFirst(found) : CloudStore.ByName(found, false);
                return Entries(s, found.ToList(), count, offset);
            });
        }

        /// <summary>Starred folders or starred files, newest first.</summary>
        public void starQuery(string token, string userId, string count, string offset, FullTextSqlQueryStarRequest.KIND kind)
        {
            Answer("fulltextquery", s =>
            {
                bool folders = kind == FullTextSqlQueryStarRequest.KIND.FOLDER;
                List<StoreNode> found = CloudStore.NewestFirst(s.Searchable(s.UserOf(token)).Where(n => n.Starred && n.IsFolder == folders)).ToList();
                return Entries(s, found, count, offset);
            });
        }

        static string Extension(string name)
        {
            int dot = name.LastIndexOf('.');
            return dot < 0 ? "" : name.Substring(dot + 1);
        }

        static object[] Entries(CloudStore s, List<StoreNode> found, string count, string offset)
        {
            IEnumerable<StoreNode> page = found.Skip(Math.Max(0, CloudStore.ToInt(offset, 0)));
            int max = CloudStore.ToInt(count, 0);
            if (max > 0) page = page.Take(max);
            return new object[]
            {
                new XElement("total", found.Count),
                page.Select(n => new XElement("entry",
                    new XElement("id", n.Id),
                    new XElement("parent", n.Parent),
                    new XElement("isfolder", n.IsFolder ? "1" : "0"),
                    new XElement("rawentryname", n.Name),
                    new XElement("time", CloudStore.ShortTime(n.Modified)),
                    new XElement("size", s.TreeSize(n)),
                    n.Starred ? new XElement("marks", "1") : null)).ToList(),
            };
        }
    }
}
