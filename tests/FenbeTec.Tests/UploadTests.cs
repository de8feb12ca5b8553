/*
 * Drives a simulated phone through the upload options of My Sync Folder's create menu (camera
 * photo, voice recording, typed note) and checks what ends up in the cloud store. Each test builds
 * a `Phone` through `CreateMenu`, which leaves it on that menu. The test then scripts taps, app
 * bar presses, fake camera or microphone input and name prompts through `Phone.Do`. Afterwards
 * `Uploaded` and `Stored` read the store's node list and files back to compare names and exact
 * bytes with what was fed in.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace FenbeTec.Tests
{
    public class UploadTests
    {
        const string Folder = "== FenbeTec.Views.FunctionView.HomePageItem1.MySyncFolder";

        /// <summary>Signs up, opens My Sync Folder and its create menu.</summary>
        static Phone CreateMenu()
        {
            Phone phone = new Phone();
            phone.SignUp();
            Assert.Contains("btn_Microphone", phone.Do("tap MySyncFolderTile", "appbar 0"));
            return phone;
        }

        /// <summary>The names of the uploaded files in the cloud store.</summary>
        static string[] Uploaded()
        {
            // Only nodes whose folder attribute is "0" are counted, so anything else in the store
            // is left out of the name list.
            return Phone.Nodes().Where(n => (string)n.Attribute("folder") == "0")
                .Select(n => (string)n.Attribute("name")).ToArray();
        }

        /// <summary>The bytes the cloud store holds for the file of that name.</summary>
        static byte[] Stored(string name)
        {
            // `Single` throws unless exactly one node has that name, so a duplicate upload also
            // fails the test. The content is read from `files/<id>` under the store directory.
            XElement node = Phone.Nodes().Single(n => (string)n.Attribute("name") == name);
            return File.ReadAllBytes(Path.Combine(Cloud, "files", (string)node.Attribute("id")));
        }

        static string Cloud => Environment.GetEnvironmentVariable("FENBETEC_CLOUD");

        /// <summary>A 16000 Hz 16-bit mono WAV of that many seconds.</summary>
        static byte[] Wav(int seconds, out byte[] samples)
        {
            // 16000 samples per second times 2 bytes per sample gives 32000 bytes per second, so 3
            // seconds give 96000 bytes. Each byte depends only on its index, so a shorter WAV's
            // samples are an exact prefix of a longer one's, and any dropped or shifted byte shows
            // up.
            samples = new byte[seconds * 32000];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = (byte)(i * 7 % 251);
            MemoryStream wav = new MemoryStream();
            BinaryWriter w = new BinaryWriter(wav);
            // The RIFF size counts everything after its own 8 bytes, which is the 36 remaining
            // header bytes plus the data. For 3 seconds that is 96036, in a 96044-byte file.
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + samples.Length);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt ")); w.Write(16); w.Write((short)1); w.Write((short)1);
            // Sample rate 16000, byte rate 32000, block align 2 (one 16-bit channel) and 16 bits
            // per sample.
            w.Write(16000); w.Write(32000); w.Write((short)2); w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(samples.Length); w.Write(samples);
            return wav.ToArray();
        }

        [Fact]
        public void SnapshotUploadsTheCameraPhotoAsJpgIntoTheFolder()
        {
            Phone phone = CreateMenu();
            byte[] photo = Encoding.ASCII.GetBytes("\u00ff\u00d8 a camera picture");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.UpLoadFunction.TakePhotoPage", phone.Do("tap btn_Snapshot"));
            Assert.Contains("[InputPrompt]", phone.Do("photo " + Phone.TempFile("cam.jpg", photo)));
            string screen = phone.Do("input shot");
            Assert.StartsWith(Folder, screen);
            Assert.Contains("shot.jpg", screen);
            Assert.Equal(photo, Stored("shot.jpg"));
        }

        [Fact]
        public void VoiceRecordsPlaysAndUploadsAValidWav()
        {
            Phone phone = CreateMenu();
            // Only the expected samples are kept. They match the first 3 seconds of the 5-second
            // file given to the microphone below.
            Wav(3, out byte[] samples);
            phone.Do("tap btn_Microphone", "mic " + Phone.TempFile("voice.wav", Wav(5, out _)), "appbar 0");
            // Recording runs for 3 seconds of the 5-second input. The saved file must then hold
            // exactly 3 × 32000 data bytes, not the whole input.
            Assert.Contains("txtTimeSpan: 00:00:03", phone.Do("wait 3000"));
            Assert.Contains("[appbar] 0:record 1:play 2:stop(disabled) 3:save", phone.Do("appbar 2"));
            Assert.Contains("2:stop 3:save(disabled)", phone.Do("appbar 1"));
            Assert.Contains("[Sound] playing 3001 ms", phone.Output.ToString());
            // The 4000 ms wait outlasts the 3001 ms playback, after which save is enabled again.
            Assert.Contains("3:save", phone.Do("wait 4000", "appbar 3"));
            string screen = phone.Do("input memo");
            Assert.StartsWith(Folder, screen);
            Assert.Contains("memo.wav", screen);

            byte[] wav = Stored("memo.wav");
            BinaryReader r = new BinaryReader(new MemoryStream(wav));
            Assert.Equal("RIFF", Encoding.ASCII.GetString(r.ReadBytes(4)));
            // The header checks follow the layout written by `Wav`. The data is everything after
            // the 44-byte header.
            Assert.Equal(wav.Length - 8, r.ReadInt32());
            Assert.Equal("WAVEfmt ", Encoding.ASCII.GetString(r.ReadBytes(8)));
            Assert.Equal(16, r.ReadInt32());
            Assert.Equal(1, r.ReadInt16());      // PCM
            Assert.Equal(1, r.ReadInt16());      // mono
            Assert.Equal(16000, r.ReadInt32());
            Assert.Equal(32000, r.ReadInt32());
            Assert.Equal(2, r.ReadInt16());
            Assert.Equal(16, r.ReadInt16());
            Assert.Equal("data", Encoding.ASCII.GetString(r.ReadBytes(4)));
            Assert.Equal(3 * 32000, r.ReadInt32());
            Assert.Equal(samples, r.ReadBytes(wav.Length - 44));
        }

        [Fact]
        public void ASecondRecordingKeepsAllItsSamples()
        {
            Phone phone = CreateMenu();
            string voice = "mic " + Phone.TempFile("voice.wav", Wav(2, out byte[] samples));
            phone.Do("tap btn_Microphone", voice, "appbar 0", "wait 2000", "appbar 2", "appbar 3", "input first");
            // The second recording reuses the same microphone input. All of its 2 seconds of
            // samples must come through after the 44-byte header.
            phone.Do("appbar 0", "tap btn_Microphone", voice, "appbar 0", "wait 2000", "appbar 2", "appbar 3");
            Assert.StartsWith(Folder, phone.Do("input second"));
            Assert.Equal(samples, Stored("second.wav").Skip(44).ToArray());
        }

        [Fact]
        public void NoteUploadsTheTypedTextAndDeleteDiscardsIt()
        {
            Phone phone = CreateMenu();
            Assert.StartsWith("== FenbeTec.Views.NoteTakingPage", phone.Do("tap bnt_NoteTaking"));
            phone.Do("type textbox2 Buy milk, then call Ann", "appbar 0");
            Assert.Contains("note.txt", phone.Do("input note"));
            Assert.Equal("Buy milk, then call Ann", Encoding.UTF8.GetString(Stored("note.txt")));

            phone.Do("appbar 0", "tap bnt_NoteTaking", "type textbox2 scrap");
            // App bar button 1 on the note page returns to the folder without prompting. The only
            // upload is the first note.
            Assert.StartsWith(Folder, phone.Do("appbar 1"));
            Assert.Equal(new[] { "note.txt" }, Uploaded());
        }

        [Fact]
        public void CameraCancelUploadsNothing()
        {
            Phone phone = CreateMenu();
            string screen = phone.Do("tap btn_Snapshot", "photo-cancel");
            Assert.DoesNotContain("[InputPrompt]", screen);
            // Backing out of the cancelled camera shows the folder still empty.
            Assert.Contains("No files or folders here.", phone.Do("back"));
            Assert.Empty(Uploaded());
        }

        [Fact]
        public void BadNamesShowMessagesAndUploadNothing()
        {
            Phone phone = CreateMenu();
            phone.Do("tap btn_Snapshot", "photo " + Phone.TempFile("p.jpg", new byte[] { 1, 2, 3 }));
            // An empty name and a name containing '/' each bring the prompt back, and each shows
            // its own message.
            Assert.Contains("[InputPrompt]", phone.Do("input"));           // asked again
            Assert.Contains("[InputPrompt]", phone.Do("input a/b"));
            Assert.Contains("[MessageBox] Please enter a name.", phone.Output.ToString());
            Assert.Contains("[MessageBox] Please enter a valid name", phone.Output.ToString());
            Assert.StartsWith(Folder, phone.Do("input-cancel", "back"));

            phone.Do("appbar 0", "tap btn_Microphone", "appbar 0", "wait 1000", "appbar 2", "appbar 3");
            string screen = phone.Do("input x?y");
            // A name with '?' leaves the recorder on its own page with no new prompt. That run,
            // like the cancelled photo above, uploads nothing.
            Assert.StartsWith("== FenbeTec.Views.MicrophonePage", screen);
            Assert.DoesNotContain("[InputPrompt]", screen);
            Assert.Empty(Uploaded());
        }
    }
}
