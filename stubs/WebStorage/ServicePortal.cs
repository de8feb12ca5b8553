// Part of the in-process stand-in for the WebStorage client library and its service:
// the service portal (sign-up, and where to find the service gateway).
using System.Xml.Linq;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api
{
    public class ServicePortal : BaseApi
    {
        public ServicePortal(string url) : base(url) { }

        /// <summary>Creates an account with its system folders. Existing id: 234; empty id or password: 213.</summary>
        public void NewRegister(string userId, string password)
        {
            Answer("register", s => { s.Register(userId, password); return null; });
        }

        /// <summary>Checks id and password (else 2) and answers the gateway host (no scheme).</summary>
        public void RequestServiceGateway(string userId, string password)
        {
            Answer("requestservicegateway", s =>
            {
                s.CheckLogin(userId, password);
                return new XElement("servicegateway", CloudStore.GatewayHost);
            });
        }
    }
}
