// Part of the in-process stand-in for the WebStorage client library and its service:
// what every completion event carries (the answer XML, or an error).
using System;

namespace Com.Webstorage.Api.Http
{
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        internal DownloadStringCompletedEventArgs(string result, Exception error)
        {
            Result = result;
            Error = error;
        }

        public string Result { get; private set; }
        public Exception Error { get; private set; }
    }
}
