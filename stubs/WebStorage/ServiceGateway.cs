// Part of the in-process stand-in for the WebStorage client library and its service:
// the service gateway, which hands out tokens and the hosts of the other services.
using System.Xml.Linq;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api
{
    public class ServiceGateway : BaseApi
    {
        public ServiceGateway(string url) : base(url) { }

        /// <summary>Checks id and password (else 2) and answers a new token with the service hosts (no scheme).</summary>
        public void RequestToken(string userId, string password)
        {
            Answer("requesttoken", s =>
            {
                string token = s.NewToken(s.CheckLogin(userId, password));
                return new[]
                {
                    new XElement("token", token),
                    new XElement("inforelay", CloudStore.InfoRelayHost),
                    new XElement("webrelay", CloudStore.WebRelayHost),
                    new XElement("searchserver", CloudStore.SearchServerHost),
                };
            });
        }
    }
}
