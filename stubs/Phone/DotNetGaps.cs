// Part of the stand-in for the Windows Phone 7.1 platform: two phone types that sit in namespaces
// .NET also uses but that .NET 10 lacks (IsolatedStorageSettings, System.Net.HttpUtility).
using System;
using System.Collections.Generic;

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings store, kept in memory for the life of the process.</summary>
    public sealed class IsolatedStorageSettings
    {
        static readonly IsolatedStorageSettings application = new IsolatedStorageSettings();
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        IsolatedStorageSettings() { }

        public static IsolatedStorageSettings ApplicationSettings { get { return application; } }

        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
    }
}
