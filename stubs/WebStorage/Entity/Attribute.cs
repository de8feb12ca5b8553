// Part of the in-process stand-in for the WebStorage client library and its service:
// file attributes sent with an upload ("at"); the stand-in's service does not use them.
using System;
using System.Globalization;

namespace Com.Webstorage.Api.Entity
{
    public class Attribute
    {
        readonly DateTime time = DateTime.Now;

        public override string ToString()
        {
            string t = time.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            return "<attribute><creationdate>" + t + "</creationdate><modifieddate>" + t + "</modifieddate></attribute>";
        }
    }
}
