// Part of the in-process stand-in for the WebStorage client library and its service:
// raises a call's completion later, never inside the call, in call order per client object.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Com.Webstorage.Api.Service
{
    internal sealed class CompletionQueue
    {
        readonly object gate = new object();
        Task tail = Task.CompletedTask;

        /// <summary>Posts <paramref name="raise"/> to the SynchronizationContext of the calling thread
        /// (the phone's UI thread), or, when there is none, chains it on the thread pool.</summary>
        public void Post(Action raise)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => raise(), null);
                return;
            }
            lock (gate) tail = tail.ContinueWith(_ => raise(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
        }
    }
}
