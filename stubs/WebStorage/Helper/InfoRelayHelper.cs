// Part of the in-process stand-in for the WebStorage client library and its service:
// info relay helpers (where the user's MySyncFolder is).
using System.Xml.Linq;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api.Helper
{
    public class InfoRelayHelper : BaseApi
    {
        public InfoRelayHelper(string url) : base(url) { }

        /// <summary>Answers the id of the user's MySyncFolder (the folder under "-5").</summary>
        public void FindPropfindMySyncFolder(string token, string userId)
        {
            Answer("propfind", s => new[]
            {
                new XElement("type", "system.folder"),
                new XElement("id", s.SyncFolder(s.UserOf(token)).Id),
            });
        }
    }
}
