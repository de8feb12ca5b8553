// Part of the in-process stand-in for the WebStorage client library and its service:
// the base of every API client, with the one completion delegate and event they all share.
using System;
using Com.Webstorage.Api.Service;

namespace Com.Webstorage.Api
{
    public class BaseApi
    {
        public delegate void ApiCompletedHandler(object sender, Http.DownloadStringCompletedEventArgs e);

        /// <summary>Raised once per call, later, on the caller's SynchronizationContext.</summary>
        public event ApiCompletedHandler ApiCompleted;

        readonly CompletionQueue queue = new CompletionQueue();

        /// <summary>The url names a host of the service; the stand-in has one store and ignores it.</summary>
        protected BaseApi(string url) { }

        /// <summary>Runs the call against the store now and raises ApiCompleted with the answer later
        /// (the handler list is read when raising).</summary>
        internal void Answer(string root, Func<CloudStore, object> work)
        {
            string xml = CloudStore.Run(root, work);
            queue.Post(() =>
            {
                ApiCompletedHandler handler = ApiCompleted;
                if (handler != null) handler(this, new Http.DownloadStringCompletedEventArgs(xml, null));
            });
        }
    }
}
