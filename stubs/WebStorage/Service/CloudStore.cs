// Part of the in-process stand-in for the WebStorage client library and its service:
// the service's store (accounts, tokens, folders, files, stars, share codes), kept in the
// folder named by FENBETEC_CLOUD as one index file (index.xml) plus one file per stored content (files/<id>).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Com.Webstorage.Api.Service
{
    /// <summary>A call that fails with a service status code.</summary>
    internal sealed class StoreFailure : Exception
    {
        public readonly int Status;
        public StoreFailure(int status) : base("status " + status) { Status = status; }
    }

    internal sealed class StoreAccount
    {
        public string Id, Password;
    }

    /// <summary>A folder or a file. Ids are unique per user; positive ids are unique in the whole store.</summary>
    internal sealed class StoreNode
    {
        public string User, Id, Parent, Name, ShareCode;
        public bool IsFolder, IsSystem, Starred;
        public long Size;
        public DateTime Created, Modified;
    }

    internal sealed class CloudStore
    {
        public const string CollectionRoot = "0", BackupRoot = "-3", SyncRoot = "-5", SavedSearchRoot = "-13";
        public const string SyncFolderName = "MySyncFolder";
        public const string GatewayHost = "sg.webstorage.local", InfoRelayHost = "ir.webstorage.local",
            WebRelayHost = "wr.webstorage.local", SearchServerHost = "ss.webstorage.local",
            ShareUriPrefix = "https://share.webstorage.local/s/";

        static readonly object Gate = new object();

        readonly string folder;
        long nextId = 1000;
        bool dirty;
        readonly List<StoreAccount> accounts = new List<StoreAccount>();
        readonly Dictionary<string, string> tokens = new Dictionary<string, string>(StringComparer.Ordinal);
        readonly List<StoreNode> nodes = new List<StoreNode>();
        readonly List<string> deletedBlobs = new List<string>();

        CloudStore(string folder) { this.folder = folder; }

        /// <summary>Runs one service call against the store as it is on disk now, saves it if it changed,
        /// and returns the answer: &lt;root&gt;&lt;status&gt;…&lt;/status&gt;content&lt;/root&gt;. Never throws.</summary>
        public static string Run(string root, Func<CloudStore, object> work)
        {
            lock (Gate)
            {
                XElement answer;
                try
                {
                    CloudStore store = Load();
                    answer = new XElement(root, new XElement("status", "0"), work(store));
                    if (store.dirty) store.Save();
                }
                catch (StoreFailure f) { answer = new XElement(root, new XElement("status", f.Status)); }
                catch (Exception) { answer = new XElement(root, new XElement("status", 999)); }
                return answer.ToString(SaveOptions.DisableFormatting);
            }
        }

        public static StoreFailure Fail(int status) { return new StoreFailure(status); }

        // ---------------------------------------------------------------- persistence

        static string StoreFolder()
        {
            string f = Environment.GetEnvironmentVariable("FENBETEC_CLOUD");
            return string.IsNullOrWhiteSpace(f) ? Path.Combine(Path.GetTempPath(), "fenbetec-cloud") : f;
        }

        string IndexPath { get { return Path.Combine(folder, "index.xml"); } }
        string BlobPath(string id) { return Path.Combine(folder, "files", id); }

        static CloudStore Load()
        {
            CloudStore s = new CloudStore(StoreFolder());
            if (!File.Exists(s.IndexPath)) return s;
            XElement x = XElement.Load(s.IndexPath);
            s.nextId = (long?)x.Attribute("nextid") ?? 1000;
            foreach (XElement a in x.Elements("account"))
                s.accounts.Add(new StoreAccount { Id = (string)a.Attribute("id"), Password = (string)a.Attribute("password") ?? "" });
            foreach (XElement t in x.Elements("token"))
                s.tokens[(string)t.Attribute("value")] = (string)t.Attribute("user");
            foreach (XElement n in x.Elements("node"))
                s.nodes.Add(new StoreNode
                {
                    User = (string)n.Attribute("user"),
                    Id = (string)n.Attribute("id"),
                    Parent = (string)n.Attribute("parent") ?? "",
                    Name = (string)n.Attribute("name") ?? "",
                    IsFolder = (string)n.Attribute("folder") == "1",
                    IsSystem = (string)n.Attribute("system") == "1",
                    Starred = (string)n.Attribute("star") == "1",
                    ShareCode = (string)n.Attribute("share"),
                    Size = (long?)n.Attribute("size") ?? 0,
                    Created = ParseTime((string)n.Attribute("created")),
                    Modified = ParseTime((string)n.Attribute("modified")),
                });
            return s;
        }

        static DateTime ParseTime(string s)
        {
            DateTime t;
            return DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out t) ? t : DateTime.Now;
        }

        void Save()
        {
            Directory.CreateDirectory(folder);
            XElement x = new XElement("cloud", new XAttribute("nextid", nextId),
                accounts.Select(a => new XElement("account", new XAttribute("id", a.Id), new XAttribute("password", a.Password))),
                tokens.Select(t => new XElement("token", new XAttribute("value", t.Key), new XAttribute("user", t.Value))),
                nodes.Select(n => new XElement("node",
                    new XAttribute("user", n.User), new XAttribute("id", n.Id), new XAttribute("parent", n.Parent),
                    new XAttribute("name", n.Name), new XAttribute("folder", n.IsFolder ? "1" : "0"),
                    n.IsSystem ? new XAttribute("system", "1") : null, n.Starred ? new XAttribute("star", "1") : null,
                    n.ShareCode != null ? new XAttribute("share", n.ShareCode) : null,
                    new XAttribute("size", n.Size),
                    new XAttribute("created", n.Created.ToString("o", CultureInfo.InvariantCulture)),
                    new XAttribute("modified", n.Modified.ToString("o", CultureInfo.InvariantCulture)))));
            string tmp = IndexPath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            x.Save(tmp);
            File.Move(tmp, IndexPath, true);
            foreach (string id in deletedBlobs)
                if (File.Exists(BlobPath(id))) File.Delete(BlobPath(id));
        }

        // ---------------------------------------------------------------- accounts and tokens

        public StoreAccount Account(string id)
        {
            return accounts.FirstOrDefault(a => string.Equals(a.Id, (id ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The account for an id and password; unknown id or wrong password: status 2.</summary>
        public StoreAccount CheckLogin(string id, string password)
        {
            StoreAccount a = Account(id);
            if (a == null || a.Password != (password ?? "")) throw Fail(2);
            return a;
        }

        public StoreAccount Register(string id, string password)
        {
            id = (id ?? "").Trim();
            if (id.Length == 0 || string.IsNullOrEmpty(password)) throw Fail(213);
            if (Account(id) != null) throw Fail(234);
            StoreAccount a = new StoreAccount { Id = id, Password = password };
            accounts.Add(a);
            AddSystem(id, CollectionRoot, "", "My Collection");
            AddSystem(id, BackupRoot, "", "My Backups");
            AddSystem(id, SyncRoot, "", "My Sync");
            AddSystem(id, SavedSearchRoot, "", "Saved Searches");
            SyncFolder(id);
            dirty = true;
            return a;
        }

        public string NewToken(StoreAccount a)
        {
            string t = Guid.NewGuid().ToString("N");
            tokens[t] = a.Id;
            dirty = true;
            return t;
        }

        /// <summary>The user a token belongs to; unknown token: status 2.</summary>
        public string UserOf(string token)
        {
            string user;
            if (token == null || !tokens.TryGetValue(token, out user)) throw Fail(2);
            return user;
        }

        // ---------------------------------------------------------------- entries

        StoreNode AddSystem(string user, string id, string parent, string name)
        {
            DateTime now = DateTime.Now;
            StoreNode n = new StoreNode { User = user, Id = id, Parent = parent, Name = name, IsFolder = true, IsSystem = true, Created = now, Modified = now };
            nodes.Add(n);
            return n;
        }

        /// <summary>The user's MySyncFolder under "-5" (made on first use).</summary>
        public StoreNode SyncFolder(string user)
        {
            StoreNode n = nodes.FirstOrDefault(x => x.User == user && x.IsSystem && x.Parent == SyncRoot && x.Name == SyncFolderName);
            if (n != null) return n;
            if (Find(user, SyncRoot) == null) AddSystem(user, SyncRoot, "", "My Sync");
            dirty = true;
            return AddSystem(user, NewId(), SyncRoot, SyncFolderName);
        }

        string NewId() { dirty = true; return (nextId++).ToString(CultureInfo.InvariantCulture); }

        public StoreNode Find(string user, string id)
        {
            return id == null ? null : nodes.FirstOrDefault(n => n.User == user && n.Id == id.Trim());
        }

        /// <summary>An entry by id, folder or file alike; unknown: status 218.</summary>
        public StoreNode Entry(string user, string id)
        {
            StoreNode n = Find(user, id);
            if (n == null) throw Fail(218);
            return n;
        }

        public StoreNode FolderOf(string user, string id)
        {
            StoreNode n = Entry(user, id);
            if (!n.IsFolder) throw Fail(218);
            return n;
        }

        /// <summary>An entry the user may rename or remove (system folders: status 226).</summary>
        public StoreNode UserEntry(string user, string id)
        {
            StoreNode n = Entry(user, id);
            if (n.IsSystem) throw Fail(226);
            return n;
        }

        public IEnumerable<StoreNode> Children(string user, string parentId)
        {
            return nodes.Where(n => n.User == user && n.Parent == parentId);
        }

        public IEnumerable<StoreNode> All(string user) { return nodes.Where(n => n.User == user); }

        public StoreNode Sibling(string user, string parentId, string name, StoreNode except)
        {
            return Children(user, parentId).FirstOrDefault(n => n != except && string.Equals(n.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        static string CleanName(string name)
        {
            name = (name ?? "").Trim();
            if (name.Length == 0) throw Fail(213);
            return name;
        }

        public StoreNode CreateFolder(string user, string parentId, string name)
        {
            StoreNode parent = FolderOf(user, parentId);
            name = CleanName(name);
            if (Sibling(user, parent.Id, name, null) != null) throw Fail(214);
            DateTime now = DateTime.Now;
            StoreNode n = new StoreNode { User = user, Id = NewId(), Parent = parent.Id, Name = name, IsFolder = true, Created = now, Modified = now };
            nodes.Add(n);
            return n;
        }

        public void Rename(string user, string id, string name)
        {
            StoreNode n = UserEntry(user, id);
            name = CleanName(name);
            if (Sibling(user, n.Parent, name, n) != null) throw Fail(214);
            n.Name = name;
            dirty = true;
        }

        /// <summary>Removes an entry and everything below it.</summary>
        public void Remove(string user, string id)
        {
            StoreNode n = UserEntry(user, id);
            foreach (StoreNode c in Children(user, n.Id).ToList()) Remove(user, c.Id);
            nodes.Remove(n);
            if (!n.IsFolder) deletedBlobs.Add(n.Id);
            dirty = true;
        }

        public void SetStar(string user, string id, bool starred)
        {
            Entry(user, id).Starred = starred;
            dirty = true;
        }

        public string ShareCode(string user, string id)
        {
            StoreNode n = Entry(user, id);
            if (n.ShareCode == null)
            {
                const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz23456789";
                do n.ShareCode = new string(Enumerable.Range(0, 8).Select(i => chars[RandomNumberGenerator.GetInt32(chars.Length)]).ToArray());
                while (nodes.Count(x => x.ShareCode == n.ShareCode) > 1);
                dirty = true;
            }
            return n.ShareCode;
        }

        public void Unshare(string user, string id)
        {
            Entry(user, id).ShareCode = null;
            dirty = true;
        }

        /// <summary>Stores uploaded bytes as a file in the folder (a file of the same name gets the new content).</summary>
        public StoreNode Upload(string user, string parentId, string name, byte[] data)
        {
            StoreNode parent = Find(user, parentId);
            if (parent == null || !parent.IsFolder) parent = SyncFolder(user);
            name = CleanName(name);
            DateTime now = DateTime.Now;
            StoreNode n = Sibling(user, parent.Id, name, null);
            if (n != null && n.IsFolder) throw Fail(214);
            if (n == null)
            {
                n = new StoreNode { User = user, Id = NewId(), Parent = parent.Id, Name = name, Created = now };
                nodes.Add(n);
            }
            n.Size = data.LongLength;
            n.Modified = now;
            Directory.CreateDirectory(Path.GetDirectoryName(BlobPath(n.Id)));
            File.WriteAllBytes(BlobPath(n.Id), data);
            dirty = true;
            return n;
        }

        // ---------------------------------------------------------------- derived values

        public long TreeSize(StoreNode n)
        {
            return n.IsFolder ? Children(n.User, n.Id).Sum(c => TreeSize(c)) : n.Size;
        }

        /// <summary>True when one of the given folder ids is the entry's parent, grandparent, ...</summary>
        public bool IsUnder(StoreNode n, ICollection<string> rootIds)
        {
            for (int depth = 0; n != null && depth < 1000; depth++)
            {
                if (rootIds.Contains(n.Parent)) return true;
                n = Find(n.User, n.Parent);
            }
            return false;
        }

        /// <summary>What search sees: the user's own entries, without system folders and saved searches.</summary>
        public IEnumerable<StoreNode> Searchable(string user)
        {
            string[] saved = { SavedSearchRoot };
            return All(user).Where(n => !n.IsSystem && !IsUnder(n, saved));
        }

        public static string Base64(string s) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? "")); }
        public static string ShortTime(DateTime t) { return t.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture); }
        public static string LongTime(DateTime t) { return t.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); }

        /// <summary>Newest first, then the higher id.</summary>
        public static IEnumerable<StoreNode> NewestFirst(IEnumerable<StoreNode> list)
        {
            return list.OrderByDescending(n => n.Modified).ThenByDescending(n => n.Id.Length).ThenByDescending(n => n.Id, StringComparer.Ordinal);
        }

        public static IEnumerable<StoreNode> ByName(IEnumerable<StoreNode> list, bool descending)
        {
            return descending
                ? list.OrderByDescending(n => n.Name, StringComparer.OrdinalIgnoreCase).ThenByDescending(n => n.Name, StringComparer.Ordinal)
                : list.OrderBy(n => n.Name, StringComparer.OrdinalIgnoreCase).ThenBy(n => n.Name, StringComparer.Ordinal);
        }

        public static int ToInt(string s, int fallback)
        {
            int v;
            return int.TryParse((s ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }
    }
}
