/*
 * Drives the file pages reached from Home (My Sync Folder, My Backups, My Collection, Starred,
 * Recent Changes, Music, Photos, My Shares) through a signed-in Phone. Content is often added
 * behind the app's back, with Phone.Upload or Mkdir calling the web storage API directly as
 * another device would, and the pages are then expected to show it, after a refresh if they are
 * already open. Printed isolates what message boxes and launchers write for a group of commands,
 * since Output accumulates over the whole test. Item actions from the hold menus (star, share,
 * share code, rename, delete) and their name checks and confirm prompts are checked by reading the
 * rendered screen text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Com.Webstorage.Api;
using Com.Webstorage.Api.Http;
using Xunit;

namespace FenbeTec.Tests
{
    public class FolderTests
    {
        /// <summary>
        /// The text a list shows as its only row when it has no entries.
        /// </summary>
        const string Empty = "No files or folders here.";

        static Phone SignedIn()
        {
            Phone p = new Phone();
            p.SignUp();
            return p;
        }

        static FenbeTec.Model.Token Token()
        {
            // The token the app holds after signing in; the helpers use it to reach the same
            // account's cloud store.
            return ((App)System.Windows.Application.Current).App_Token;
        }

        /// <summary>
        /// Creates a folder through the InfoRelay API and returns its id taken from the &lt;id&gt;
        /// element of the reply; if the completion handler has not run, null is returned.
        /// </summary>
        static string Mkdir(Phone p, string parent, string name)
        {
            FenbeTec.Model.Token t = Token();
            string id = null;
            InfoRelay ir = new InfoRelay("https://" + t.Inforelay);
            ir.ApiCompleted += (s, e) => id = XElement.Parse(e.Result).Element("id").Value;
            ir.FolderCreate(t.TokenString, t.Id, parent, name);
            p.Do("show");
            return id;
        }

        /// <summary>What the phone printed (message boxes, launchers) while the commands ran.</summary>
        static string Printed(Phone p, params string[] commands)
        {
            // Only text written after this offset belongs to these commands.
            int start = p.Output.ToString().Length;
            p.Do(commands);
            return p.Output.ToString().Substring(start);
        }

        [Fact]
        public void MySyncFolderCreatesOpensRefreshesAndUploadsAPicture()
        {
            Phone p = SignedIn();
            // A fresh account's sync folder holds just the empty row at index 0.
            Assert.Contains("0: " + Empty, p.Do("tap MySyncFolderTile"));
            Assert.Contains("| Docs |", p.Do("appmenu 1", "input Docs"));
            p.Upload("", "late.txt");
            // A file uploaded from outside shows up in the open list after the refresh button,
            // "appbar 1".
            Assert.Contains("| late.txt |", p.Do("appbar 1"));
            // Row 0 is Docs, listed ahead of the file late.txt.
            string docs = p.Do("select MySyncFolderList 0");
            Assert.Contains("\nDocs", docs);
            Assert.Contains("0: " + Empty, docs);
            // "appmenu 0" opens the picture picker, "photo" picks a small temporary file and
            // "input pic" names it, so pic.jpg is stored in the open folder Docs.
            Assert.Contains("| pic.jpg |", p.Do("appmenu 0", "photo " + Phone.TempFile("p.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }), "input pic"));
            // The picture went into Docs, so the root lists Docs but not pic.jpg.
            string root = p.Do("back");
            Assert.Contains("| Docs |", root);
            Assert.DoesNotContain("pic.jpg", root);
            Assert.StartsWith("== FenbeTec.Views.Home", p.Do("back"));
        }

        [Fact]
        public void MyBackupsListsItsRootOpensFoldersAndGoesBack()
        {
            Phone p = SignedIn();
            // Old and b.txt are created under parent "-3", which the backups list is expected to
            // show at its top level.
            Mkdir(p, "-3", "Old");
            p.Upload("-3", "b.txt");
            string list = p.Do("tap BackUpDataTile");
            // The folder is listed at row 0, ahead of the file.
            Assert.Contains("0: [icon_folder.png] | Old |", list);
            Assert.Contains("1: [icon_txt.png] | b.txt |", list);
            Assert.Contains("0: " + Empty, p.Do("select BackUpList 0"));
            Assert.Contains("| b.txt |", p.Do("back"));
            Assert.StartsWith("== FenbeTec.Views.Home", p.Do("back"));
        }

        [Fact]
        public void MyCollectionListsTheCollectionOpensFoldersAndGoesBack()
        {
            Phone p = SignedIn();
            // Fav is created under parent "0", where the collection page is expected to find it.
            string fav = Mkdir(p, "0", "Fav");
            p.Upload(fav, "in.txt");
            string list = p.Do("tap MyCollectionTile");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.HomePageItem1.MyCollectionPage", list);
            Assert.Contains("0: Fav |", list);
            string inside = p.Do("select CollectionList 0");
            Assert.Contains("\nFav", inside);
            Assert.Contains("0: in.txt |", inside);
            string back = p.Do("back");
            Assert.Contains("\nMy Collection", back);
            Assert.Contains("0: Fav |", back);
            Assert.StartsWith("== FenbeTec.Views.Home", p.Do("back"));
        }

        [Fact]
        public void StarredListsFoldersThenFilesStarredOnOtherPages()
        {
            Phone p = SignedIn();
            p.Upload("", "a.txt");
            p.Upload("", "z.txt");
            p.Do("tap MySyncFolderTile", "appmenu 1", "input Docs");
            // Docs is row 0 and a.txt row 1, so both are starred with the first menu item while
            // z.txt at row 2 stays unstarred.
            string sync = p.Do("hold MySyncFolderList 1", "menu 0", "hold MySyncFolderList 0", "menu 0");
            Assert.Contains("| Docs | ", sync);
            Assert.Contains("| a.txt |", sync);
            // Splitting on the icon gives one more piece than it has occurrences, so exactly two
            // rows must be starred.
            Assert.Equal(2, sync.Split("[icon_star_on.png]").Length - 1);
            string starred = p.Do("back", "tap StarTile");
            // \r is removed so the check holds whatever line ending the screen uses.
            Assert.Contains("0: Docs\n", starred.Replace("\r", ""));
            Assert.Contains("1: a.txt\n", starred.Replace("\r", ""));
            Assert.DoesNotContain("z.txt", starred);
            // Removing the star from row 1, a.txt, drops it from the starred list.
            Assert.DoesNotContain("a.txt", p.Do("hold StarredList 1", "menu remove star"));
        }

        [Fact]
        public void StarredEmptyRowsSaySoAndATapOnThemDoesNothing()
        {
            Phone p = SignedIn();
            // On a fresh account the starred list has only the empty row, and tapping it must not
            // raise an exception.
            Assert.DoesNotContain("[Exception]", Printed(p, "tap StarTile", "select StarredList 0"));
            // An empty folder is starred so that opening it from Starred shows the empty row,
            // which is tapped again below.
            p.Do("back", "tap MySyncFolderTile", "appmenu 1", "input Empty", "hold MySyncFolderList 0", "menu 0", "back", "tap StarTile");
            Assert.Contains("0: " + Empty, p.Do("select StarredList 0"));
            Assert.DoesNotContain("[Exception]", Printed(p, "select StarredList 0"));
        }

        [Fact]
        public void StarredFolderStaysOpenOnRefreshAndRenameAndBackReturnsToTheStarredList()
        {
            Phone p = SignedIn();
            p.Upload("", "z.txt");
            p.Do("tap MySyncFolderTile", "appmenu 1", "input Docs", "hold MySyncFolderList 0", "menu 0", "back");
            // a.txt is put inside Docs, whose id is looked up by name in the cloud index, so it is
            // only seen inside the starred folder.
            p.Upload(Array.Find(Phone.Nodes(), n => (string)n.Attribute("name") == "Docs").Attribute("id").Value, "a.txt");
            p.Do("tap StarTile", "select StarredList 0");
            // Refreshing inside the starred folder keeps that folder open rather than going back
            // to the starred list.
            Assert.Contains("0: a.txt", p.Do("appbar 1"));
            // Renaming a.txt to "b" keeps the extension, giving b.txt.
            Assert.Contains("0: b.txt", p.Do("hold StarredList 0", "menu rename", "input b"));
            string back = p.Do("back").Replace("\r", "");
            // Back from the starred folder returns to the starred list, which holds Docs but not
            // the unstarred z.txt.
            Assert.Contains("\nStarred\n", back);
            Assert.Contains("0: Docs\n", back);
            Assert.DoesNotContain("z.txt", back);
            Assert.StartsWith("== FenbeTec.Views.Home", p.Do("back"));
        }

        [Fact]
        public void RecentChangesGroupsNewFilesUnderToday()
        {
            Phone p = SignedIn();
            p.Upload("", "fresh.txt");
            string list = p.Do("tap RecentChangesTile").Replace("\r", "");
            // Files are grouped under date headers, and a file uploaded just now falls under
            // Today.
            Assert.Contains("-- Today\n  0: fresh.txt", list);
        }

        [Fact]
        public void MusicKeepsEveryTrackAndItsKindsOnRefresh()
        {
            Phone p = SignedIn();
            // song and tune hold the new file ids; each track's source URL is expected to carry
            // fi=<id>&.
            string song = p.Upload("", "song.mp3"), tune = p.Upload("", "tune.aac");
            p.Upload("", "clip.wmv");
            p.Do("tap MusicTile");
            // The sources of the app's play list are joined into one string so each id can be
            // searched for.
            string tracks = string.Join(" ", ((App)System.Windows.Application.Current).App_MusicAndPhotoList.ConvertAll(t => t.Source.ToString()));
            Assert.Contains("fi=" + song + "&", tracks);
            Assert.Contains("fi=" + tune + "&", tracks);
            string list = p.Do("appbar 1");
            Assert.Contains("tune.aac", list);
            // After the refresh tune.aac is still listed and clip.wmv still is not.
            Assert.DoesNotContain("clip.wmv", list);
        }

        [Fact]
        public void MusicAndPhotosListTheirOwnKinds()
        {
            Phone p = SignedIn();
            p.Upload("", "song.mp3");
            p.Upload("", "pic.jpg");
            string music = p.Do("tap MusicTile");
            Assert.Contains("0: song.mp3", music);
            Assert.DoesNotContain("pic.jpg", music);
            string photos = p.Do("back", "tap PhotoTile");
            Assert.Contains("0: pic.jpg", photos);
            Assert.DoesNotContain("song.mp3", photos);
        }

        [Fact]
        public void MySharesListsSharedEntriesKeepsThemWhenStarredAndUnshares()
        {
            Phone p = SignedIn();
            p.Upload("", "a.txt");
            Assert.Contains("0: " + Empty, p.Do("tap MySharesTile"));
            p.Do("back", "tap MySyncFolderTile");
            // Asking for a share code shares the entry, and the code is shown in a message box.
            Assert.Contains("[MessageBox] Share code: ", Printed(p, "hold MySyncFolderList 0", "menu get share code"));
            Assert.Contains("| a.txt |", p.Do("back", "tap MySharesTile"));
            // The entry stays listed once starred; its size shows as 3.00B because Phone.Upload
            // always sends three bytes.
            Assert.Contains("3.00B | [icon_star_on.png]", p.Do("hold SharedList 0", "menu 0"));
            // Unsharing removes the only entry, leaving the empty row.
            Assert.Contains("0: " + Empty, p.Do("hold SharedList 0", "menu unshare"));
        }

        [Fact]
        public void MySharesRenameDeleteRefreshAndBackKeepToTheSharedFolders()
        {
            Phone p = SignedIn();
            p.Upload("", "other.txt");
            // Docs is shared before its files are uploaded, and other.txt in the root stays
            // unshared.
            p.Do("tap MySyncFolderTile", "appmenu 1", "input Docs", "hold MySyncFolderList 0", "menu get share code", "back");
            string docs = (string)Array.Find(Phone.Nodes(), n => (string)n.Attribute("name") == "Docs").Attribute("id");
            p.Upload(docs, "a.txt");
            p.Upload(docs, "c.txt");
            p.Do("tap MySharesTile", "select SharedList 0");
            // Renaming inside the shared folder keeps that folder open, so Docs is not listed
            // beside b.txt.
            string renamed = p.Do("hold SharedList 0", "menu rename", "input b");
            Assert.Contains("0: [icon_txt.png] | b.txt |", renamed);
            Assert.DoesNotContain("| Docs |", renamed);
            // The delete is confirmed with ok, so b.txt goes and c.txt moves up to row 0.
            Assert.Contains("0: [icon_txt.png] | c.txt |", p.Do("answer ok", "hold SharedList 0", "menu delete"));
            p.Upload(docs, "d.txt");
            // d.txt, uploaded from outside, shows at row 1 after the refresh button, "appbar 2".
            Assert.Contains("1: [icon_txt.png] | d.txt |", p.Do("appbar 2"));
            string back = p.Do("back");
            // Back returns to the shared list, which holds Docs but not the unshared other.txt.
            Assert.Contains("0: [icon_folder.png] | Docs |", back);
            Assert.DoesNotContain("other.txt", back);
        }

        [Fact]
        public void ItemActionsStarShareRenameAndDelete()
        {
            Phone p = SignedIn();
            p.Upload("", "a.txt");
            p.Do("tap MySyncFolderTile");
            Assert.Contains("[icon_star_on.png]", p.Do("hold MySyncFolderList 0", "menu add star"));
            Assert.Contains("[icon_star_off.png]", p.Do("hold MySyncFolderList 0", "menu remove star"));
            string mail = Printed(p, "hold MySyncFolderList 0", "menu share");
            // The code is whatever follows the fixed message prefix; it must then appear both in
            // the mail's link and in its text.
            string code = Printed(p, "hold MySyncFolderList 0", "menu get share code").Trim().Substring("[MessageBox] Share code: ".Length);
            // The share mail has no recipient filled in, and its subject names the signed-in id.
            Assert.Contains("[Email] to: , subject: a@b.cd shared a file with you", mail);
            Assert.Contains("https://share.webstorage.local/s/" + code, mail);
            Assert.Contains("share code: " + code, mail);
            // The rename prompt is prefilled with the name without its extension: a.txt gives "a".
            Assert.Contains("[InputPrompt] Enter a name: = a", p.Do("hold MySyncFolderList 0", "menu rename"));
            Assert.Contains("| b.txt |", p.Do("input b"));
            // With cancel the file stays; below, ok deletes it and the folder is left with the
            // empty row.
            Assert.Contains("Are you sure you want to delete \"b.txt\"?", Printed(p, "answer cancel", "hold MySyncFolderList 0", "menu delete"));
            Assert.Contains("| b.txt |", p.Do("show"));
            Assert.Contains("0: " + Empty, p.Do("answer ok", "hold MySyncFolderList 0", "menu delete"));
        }

        [Fact]
        public void OpeningAFilePlaysShowsBrowsesOrRefuses()
        {
            Phone p = SignedIn();
            p.Upload("", "data.zip");
            string txt = p.Upload("", "notes.txt");
            string jpg = p.Upload("", "pic.jpg"), mp3 = p.Upload("", "song.mp3");
            p.Do("tap MySyncFolderTile");
            // The fixed query part of each direct-download URL before the file id; every opened
            // file's URL ends with its id and &pv=1.
            string tail = "/?dis=79121237&fi=";
            // Row 3 is song.mp3 and goes to the media player, row 1 notes.txt to the web browser,
            // and row 0 data.zip is refused.
            Assert.Contains("[MediaPlayer] https://wr.webstorage.local/webrelay/directdownload/" + Token().TokenString + tail + mp3 + "&pv=1", Printed(p, "select MySyncFolderList 3"));
            Assert.Contains("[WebBrowser] https://wr.webstorage.local/webrelay/directdownload/" + Token().TokenString + tail + txt + "&pv=1", Printed(p, "select MySyncFolderList 1"));
            Assert.Contains("[MessageBox] This file type is not supported.", Printed(p, "select MySyncFolderList 0"));
            string viewer = p.Do("select MySyncFolderList 2");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.PhotoViewer", viewer);
            Assert.Contains("PhotoImage: [https://wr.webstorage.local/webrelay/directdownload/" + Token().TokenString + tail + jpg + "&pv=1]", viewer);
            Assert.Contains("| pic.jpg |", p.Do("back"));
        }

        [Fact]
        public void NewFolderNamesAreChecked()
        {
            Phone p = SignedIn();
            p.Do("tap MySyncFolderTile", "appmenu 1", "input Docs");
            Assert.Contains("[MessageBox] Please enter a name.", Printed(p, "appmenu 1", "input"));
            // A name with any one of these characters in it is refused.
            foreach (string bad in new[] { "\\", "/", ":", "*", "?", "<", ">", "|", "[", "]", "+", "\"" })
                Assert.Contains("[MessageBox] Please enter a valid name", Printed(p, "appmenu 1", "input a" + bad + "b"));
            Assert.Contains("[MessageBox] A file or folder with this name already exists.", Printed(p, "appmenu 1", "input Docs"));
            // "input-cancel" dismisses the prompt, so the list still has only Docs and no second
            // row.
            string list = p.Do("appmenu 1", "input-cancel");
            Assert.Contains("0: [icon_folder.png] | Docs |", list);
            Assert.DoesNotContain("  1: ", list);
        }

        [Fact]
        public void RenameAndUploadNamesAreChecked()
        {
            Phone p = SignedIn();
            p.Do("tap MySyncFolderTile", "appmenu 1", "input Docs");
            Assert.Contains("[InputPrompt] Enter a name: = Docs", p.Do("hold MySyncFolderList 0", "menu rename"));
            Assert.Contains("| Papers |", p.Do("input Papers"));
            Assert.Contains("[MessageBox] Please enter a name.", Printed(p, "hold MySyncFolderList 0", "menu rename", "input"));
            Assert.Contains("[MessageBox] Please enter a valid name", Printed(p, "hold MySyncFolderList 0", "menu rename", "input a*b"));
            // After a picture is picked, the name prompt refuses an empty or invalid name;
            // cancelling the prompt, or the picker itself, stores no picture.
            p.Do("appmenu 0", "photo " + Phone.TempFile("p.jpg", new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 }));
            Assert.Contains("[MessageBox] Please enter a name.", Printed(p, "input"));
            Assert.Contains("[MessageBox] Please enter a valid name", Printed(p, "input a?b"));
            string list = p.Do("input-cancel");
            Assert.DoesNotContain("[InputPrompt]", list);
            Assert.DoesNotContain(".jpg", list + p.Do("appmenu 0", "photo-cancel"));
        }

        [Fact]
        public void RecentListsAskToDeleteAFileByItsName()
        {
            Phone p = SignedIn();
            p.Upload("", "song.mp3");
            p.Do("tap RecentChangesTile");
            // The delete prompt quotes the file's full name; with cancel the file is kept, so it
            // is still listed under Music, where ok then deletes it.
            Assert.Contains("delete \"song.mp3\"?", Printed(p, "answer cancel", "hold RecentFileList 0", "menu delete"));
            p.Do("back", "tap MusicTile");
            Assert.Contains("0: song.mp3", p.Do("show"));
            Assert.Contains("delete \"song.mp3\"?", Printed(p, "answer ok", "hold RecentMusicList 0", "menu delete"));
            Assert.DoesNotContain("song.mp3", p.Do("show"));
        }

        [Fact]
        public void FolderPagesOpenTheirRootAfterAPictureWasOpenedElsewhere()
        {
            Phone p = SignedIn();
            p.Upload("", "pic.jpg");
            // A picture is opened from the photo list first; back twice returns to Home before the
            // sync folder is opened.
            Assert.StartsWith("== FenbeTec.Views.FunctionView.PhotoViewer", p.Do("tap PhotoTile", "select myList 0"));
            string printed = Printed(p, "back", "back", "tap MySyncFolderTile");
            // Opening the sync folder must show its root without any message box.
            Assert.DoesNotContain("[MessageBox]", printed);
            Assert.Contains("| pic.jpg |", p.Do("show"));
        }
    }
}
