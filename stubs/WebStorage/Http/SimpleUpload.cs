// Part of the in-process stand-in for the WebStorage client library and its service:
// a file upload to the web relay (url .../webrelay/directupload/<token>/...; parameters pa, rn, filename, udata).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api.Http
{
    public class SimpleUpload
    {
        public delegate void UploadCompletedHandler(object sender, DownloadStringCompletedEventArgs e);

        /// <summary>Raised once per Submit, later, on the caller's SynchronizationContext.</summary>
        public event UploadCompletedHandler UploadCompleted;

        public string url { get; set; }
        public Dictionary<string, object> parameters { get; set; }

        readonly CompletionQueue queue = new CompletionQueue();

        /// <summary>Stores udata as file rn (Base64 UTF-8 name) in folder pa ("" or unknown: the MySyncFolder);
        /// a file of that name there gets the new content.</summary>
        public void Submit()
        {
            string xml = CloudStore.Run("fileupload", s =>
            {
                string user = s.UserOf(TokenFromUrl(url));
                string name = Name(Parameter("rn"), Parameter("filename"));
                return new XElement("fileid", s.Upload(user, System.Convert.ToString(Parameter("pa")) ?? "", name, Bytes(Parameter("udata"))).Id);
            });
            queue.Post(() =>
            {
                UploadCompletedHandler handler = UploadCompleted;
                if (handler != null) handler(this, new DownloadStringCompletedEventArgs(xml, null));
            });
        }

        object Parameter(string key)
        {
            object v;
            return parameters != null && parameters.TryGetValue(key, out v) ? v : null;
        }

        static string TokenFromUrl(string u)
        {
            const string marker = "directupload/";
            int i = (u ?? "").IndexOf(marker, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return null;
            string rest = u.Substring(i + marker.Length);
            int end = rest.IndexOfAny(new[] { '/', '?', '#' });
            return end < 0 ? rest : rest.Substring(0, end);
        }

        static string Name(object rn, object filename)
        {
            string b64 = Uri.UnescapeDataString((rn as string ?? "").Trim()).Replace(' ', '+');
            try
            {
                string decoded = Encoding.UTF8.GetString(System.Convert.FromBase64String(b64));
                if (decoded.Trim().Length > 0) return decoded;
            }
            catch (FormatException) { }
            return Uri.UnescapeDataString(filename as string ?? "");
        }

        static byte[] Bytes(object data)
        {
            byte[] bytes = data as byte[];
            if (bytes != null) return bytes;
            string text = data as string;
            if (text != null) return Encoding.UTF8.GetBytes(text);
            Stream stream = data as Stream;
            if (stream == null) return new byte[0];
            if (stream.CanSeek) stream.Position = 0;
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
