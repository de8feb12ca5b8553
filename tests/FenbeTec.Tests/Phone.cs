using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Com.Webstorage.Api.Http;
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
        /// <summary>
        /// Set once per test process, before any isolated storage is opened, so every phone's store
        /// lives under a throwaway folder rather than the user's data folder.
        /// </summary>
        static Phone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("fenbetec-iso").FullName);
        }

        public readonly StringWriter Output = new StringWriter();
        public PhoneHost Host;

        public Phone()
        {
            // The variable is process-wide and each phone points it at its own new cloud folder,
            // so two phones alive at once would share the latest one; that is why test
            // parallelization is turned off for the assembly.
            Environment.SetEnvironmentVariable("FENBETEC_CLOUD", Directory.CreateTempSubdirectory("fenbetec-cloud").FullName);
            // Isolated storage outlives a phone because the data folder is set only once, so
            // top-level files left by earlier tests are deleted here. Folders in the store are
            // left as they are.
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
            // A new host on the same writer, so restarting the app keeps everything logged so far.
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
            // The two taps pass the first-run pages, and the tick is needed before the Register
            // page will submit. The sign-in then uses the same id and password.
            Do("tap button1", "tap button1", "tap Register",
               "type txtId a@b.cd", "type txtpassword abcdef", "type txtagainpassword abcdef", "check Ischeck", "appbar 0");
            return Do("type txtId a@b.cd", "type txtPassword abcdef", "appbar 0");
        }
    
        /// <summary>Stores a file in the cloud as another device with the same account would ("" = My Sync Folder); its id.</summary>
        public string Upload(string parent, string name)
        {
            // Needs a signed-in app, because the token comes from the running App.
            Model.Token t = ((App)Application.Current).App_Token;
            string id = null;
            SimpleUpload po = new SimpleUpload
            {
                url = "https://" + t.Webrelay + "/webrelay/directupload/" + t.TokenString + "/?dis=1",
                parameters = new Dictionary<string, object> { { "pa", parent }, { "rn", Convert.ToBase64String(Encoding.UTF8.GetBytes(name)) }, { "filename", name }, { "udata", new byte[] { 1, 2, 3 } } }
            };
            // The id stays null unless the completion handler has run by the time the screen is
            // shown below.
            po.UploadCompleted += (s, e) => id = XElement.Parse(e.Result).Element("fileid").Value;
            po.Submit();
            Do("show");
            return id;
        }

        /// <summary>The folders and files of the cloud store's index.</summary>
        public static XElement[] Nodes()
        {
            // The index is read again on every call, from the cloud folder of the most recently
            // created phone.
            return XDocument.Load(Path.Combine(Environment.GetEnvironmentVariable("FENBETEC_CLOUD"), "index.xml")).Root.Elements("node").ToArray();
        }

        /// <summary>A file of that name and content in a fresh temporary folder; its path.</summary>
        public static string TempFile(string name, byte[] bytes)
        {
            // A new folder on each call, so two files with the same name never overwrite each
            // other.
            string path = Path.Combine(Directory.CreateTempSubdirectory("fenbetec-file").FullName, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
