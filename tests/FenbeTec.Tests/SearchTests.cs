/*
 * Drives the search page against an account holding the folder Reports (with inner.txt inside),
 * report.jpg and report.txt. Search types a keyword, toggles kind checkboxes and taps Search; the
 * tests then check the state the search leaves in PhoneApplicationService, the results screen and
 * the actions on its rows. Saved searches are uploaded to the cloud store and read back from its
 * index by Saved. The last test calls SearchViewModel directly, checking the extension list it
 * builds and that entries without a size element are still listed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Com.Webstorage.Api.Http;
using FenbeTec.Model;
using Microsoft.Phone.Shell;
using Xunit;

namespace FenbeTec.Tests
{
    public class SearchTests
    {
        /// <summary>Signed in, with My Sync Folder holding folder Reports (with inner.txt), report.jpg and report.txt; on SearchPage.</summary>
        static Phone Account()
        {
            // The search page is opened last, so every test starts there.
            Phone phone = new Phone();
            phone.SignUp();
            phone.Do("tap MySyncFolderTile", "appmenu 1", "input Reports", "back");
            phone.Upload("", "report.jpg");
            phone.Upload("", "report.txt");
            phone.Upload((string)Phone.Nodes().Single(n => (string)n.Attribute("name") == "Reports").Attribute("id"), "inner.txt");
            phone.Do("appbar 0");
            return phone;
        }

        /// <summary>
        /// Each tick toggles one kind checkbox before the Search button is tapped.
        /// </summary>
        static string Search(Phone phone, string keyword, params string[] ticks)
        {
            phone.Do("type txtsearchstr " + keyword);
            foreach (string tick in ticks)
                phone.Do("check " + tick);
            return phone.Do("tap Search");
        }

        static string[] Saved()
        {
            // Names of index nodes under parent "-13", where a saved search is expected to be
            // stored as its query string.
            return Phone.Nodes().Where(n => (string)n.Attribute("parent") == "-13").Select(n => (string)n.Attribute("name")).ToArray();
        }

        [Fact]
        public void SearchStoresTheSearchAndOpensTheResults()
        {
            Phone phone = Account();
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchPage", phone.Do("show"));
            string screen = Search(phone, "rep", "chkpic", "chkmusic");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchResultList", screen);
            Assert.Equal("rep", PhoneApplicationService.Current.State["SearchText"]);
            // Ticking pictures and music leaves their extensions in lower case, each preceded by a
            // space.
            Assert.Equal(" mp3 aac jpg gif png jpeg bmp", PhoneApplicationService.Current.State["SearchType"]);
            Assert.Equal("name=rep&mark=&srhopt=1&choice=1,3", PhoneApplicationService.Current.State["SearchSaveStr"]);
        }

        [Fact]
        public void ResultsListFoldersThenFilesOpenFoldersAndActOnItems()
        {
            Phone phone = Account();
            string screen = Search(phone, "rep");
            // Folders come before files, so Reports is row 0 and report.txt row 2.
            Assert.Contains("  0: Reports\n  1: report.jpg\n  2: report.txt\n", screen.Replace("\r", ""));
            phone.Do("select SearchList 2");
            Assert.Contains("[WebBrowser] https://", phone.Output.ToString());
            // Tapping the folder row opens it and shows its file inner.txt.
            Assert.Contains("  0: inner.txt", phone.Do("select SearchList 0"));
            phone.Do("back", "back");
            // With pictures ticked only report.jpg is found.
            screen = Search(phone, "rep", "chkpic");
            Assert.Contains("  0: report.jpg", screen);
            Assert.DoesNotContain("report.txt", screen);
            // The rename prompt shows the name without its extension, and "report2" keeps .jpg.
            Assert.Contains("[InputPrompt] Enter a name: = report", phone.Do("hold SearchList 0", "menu rename"));
            Assert.Contains("  0: report2.jpg", phone.Do("input report2"));
        }

        [Fact]
        public void SaveUploadsTheSearchIntoSavedSearches()
        {
            Phone phone = Account();
            Search(phone, "rep", "chkdoc");
            phone.Do("appbar 1");
            // With documents ticked, the stored query ends in choice=0.
            Assert.Equal(new[] { "name=rep&mark=&srhopt=1&choice=0" }, Saved());
        }

        [Fact]
        public void SavedSearchesAreListedRunAgainAndDeleted()
        {
            Phone phone = Account();
            Search(phone, "rep", "chkpic");
            string screen = phone.Do("appbar 1", "appbar 0");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchPage", screen);
            // The saved search is listed by its keyword rep, not by its query string.
            Assert.Contains("[list SearchSavedList]\n  0: rep\n", screen.Replace("\r", ""));
            screen = phone.Do("select SearchSavedList 0");
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchResultList", screen);
            Assert.Contains("  0: report.jpg", screen);
            Assert.DoesNotContain("report.txt", screen);
            // The answer is given before the delete prompt appears; after deleting, the list has
            // only the empty row and the index holds no saved search.
            screen = phone.Do("appbar 0", "hold SearchSavedList 0", "answer ok", "menu Delete");
            Assert.Contains("  0: No files or folders here.", screen);
            Assert.Empty(Saved());
        }

        [Fact]
        public void EmptyOrForbiddenKeywordShowsItsMessage()
        {
            Phone phone = Account();
            // An empty keyword keeps the search page open and shows a message box.
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchPage", phone.Do("tap Search"));
            Assert.Contains("[MessageBox] Please enter a name.", phone.Output.ToString());
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchPage", Search(phone, "re*p"));
            Assert.Contains("[MessageBox] Please enter a valid name or keyword.", phone.Output.ToString());
        }

        [Fact]
        public void ActionsOnTypedResultsAndOnFoldersRefreshTheResults()
        {
            Phone phone = Account();
            Search(phone, "rep", "chkpic");
            string screen = phone.Do("hold SearchList 0", "menu 0");
            Assert.Contains("  0: report.jpg", screen);
            // Starring report.jpg refreshes the picture-only results, which still hold one row.
            Assert.DoesNotContain("  1:", screen);
            Assert.Contains("0:remove star", phone.Do("hold SearchList 0"));
            // chkpic is toggled again so the next search includes the folder Reports.
            phone.Do("back", "back", "check chkpic");
            Search(phone, "rep");
            Assert.Contains("[InputPrompt] Enter a name: = Reports", phone.Do("hold SearchList 0", "menu rename"));
            Assert.Contains("  0: Reports2", phone.Do("input Reports2"));
        }

        [Fact]
        public void EmptyFolderRowInTheResultsCanBeTappedAndHeld()
        {
            Phone phone = Account();
            phone.Do("back", "tap MySyncFolderTile", "appmenu 1", "input Empty", "back", "appbar 0");
            Search(phone, "Emp");
            // Opening a found empty folder shows the empty row.
            Assert.Contains("  0: No files or folders here.", phone.Do("select SearchList 0"));
            // Holding the empty row must open no context menu and raise no exception.
            string screen = phone.Do("select SearchList 0", "hold SearchList 0");
            Assert.DoesNotContain("[ContextMenu]", screen);
            Assert.DoesNotContain("[Exception]", phone.Output.ToString());
        }

        [Fact]
        public void NavigationTakesEachTickedKindAndEntriesWithoutSizeAreListed()
        {
            Phone phone = Account();
            new SearchViewModel().SearchNavigate("rep", "", "0|1|1|1");
            // The kinds chosen by "0|1|1|1" give their extensions in upper case, each followed by
            // a space, so Ext ends in a space.
            Assert.Equal("WMV AVI MP4 DOC DOCX TXT PPT PPTX PDF XLSX XLS XML JPG PNG JPEG ", SearchViewModel.Ext);
            Assert.StartsWith("== FenbeTec.Views.FunctionView.SearchResultList", phone.Do("show"));
            // The entry has no size element, yet both loaders must still list it by its raw name.
            XElement[] entry = { XElement.Parse("<entry><id>7</id><rawentryname>a.txt</rawentryname><time>20260101120000</time></entry>") };
            Assert.Equal("a.txt", new SearchViewModel().LoadDataFile(entry).Cast<SpaceListItem>().Single().FolderName);
            Assert.Equal("a.txt", new SearchViewModel().LoadDataFolder(entry).Cast<SpaceListItem>().Single().FolderName);
        }
    }
}
