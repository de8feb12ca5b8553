using System;
using System.IO;
using System.IO.IsolatedStorage;
using PhoneStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenbeTec.Tests
{
    /// <summary>
    /// A phone with a fresh isolated storage and a fresh cloud store, driven through the host.
    /// </summary>
    public sealed class Phone
    {
        static Phone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("fenbetec-iso").FullName);
        }

        public readonly StringWriter Output = new StringWriter();
        public PhoneHost Host;

        public Phone()
        {
            Environment.SetEnvironmentVariable("FENBETEC_CLOUD", Directory.CreateTempSubdirectory("fenbetec-cloud").FullName);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (string file in store.GetFileNames("*"))
                    store.DeleteFile(file);
            }
            Start();
        }

        /// <summary>Starts the app as the phone does, on what is stored.</summary>
        public void Start()
        {
            Host = new PhoneHost(Output);
            Host.Launch(new App(), PhoneHost.ReadStartPage(Path.Combine(AppContext.BaseDirectory, "WMAppManifest.xml")));
        }

        /// <summary>Runs the commands and returns the screen after them.</summary>
        public string Do(params string[] commands)
        {
            foreach (string command in commands)
                Host.Run(command);
            return Host.Screen();
        }

        /// <summary>Registers a@b.cd through the first-run and Register pages and signs in: Home.</summary>
        public string SignUp()
        {
            Do("tap button1", "tap button1", "tap Register",
               "type txtId a@b.cd", "type txtpassword abcdef", "type txtagainpassword abcdef", "check Ischeck", "appbar 0");
            return Do("type txtId a@b.cd", "type txtPassword abcdef", "appbar 0");
        }
    }
}
