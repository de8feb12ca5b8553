/*
 * Drives the app's account flow end to end through a Phone: the first-run pages, registering,
 * signing in, restarting on the stored sign-in, the Home tiles, the settings page and signing out.
 * Each test builds a new Phone, which points the cloud store at a fresh temporary folder and
 * empties isolated storage, so no account is left over from an earlier test. Start relaunches the
 * app but keeps the same Output, so message boxes from before a restart can still be found. Some
 * tests also check state the app leaves on Application.Current, in the isolated storage settings
 * or in the provision XML.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using System.Xml.Linq;
using Xunit;

namespace FenbeTec.Tests
{
    public class AccountTests
    {
        [Fact]
        public void FirstStartShowsTheFirstRunPagesThenNewEntry()
        {
            Phone phone = new Phone();
            Assert.StartsWith("== FenbeTec.Views.OOBE.OOBEPage1", phone.Do("show"));
            Assert.StartsWith("== FenbeTec.Views.OOBE.OOBEPage2", phone.Do("tap button1", "wait 100"));
            string screen = phone.Do("tap button1", "wait 100");
            Assert.StartsWith("== FenbeTec.Views.NewEntry", screen);
            Assert.Contains("Sign in", screen);
            Assert.Contains("Register", screen);

            // A second Phone starts afresh on the first-run page, and pressing back there is
            // expected to end the app.
            Phone leaving = new Phone();
            leaving.Do("back");
            Assert.True(leaving.Host.Ended);
        }

        [Fact]
        public void RegisterSendsTheVerificationMailAndOpensLogin()
        {
            Phone phone = new Phone();
            string screen = phone.Do("tap button1", "tap button1", "tap Register",
                "type txtId a@b.cd", "type txtpassword abcdef", "type txtagainpassword abcdef");
            // All three fields are filled but the terms box is still unticked, so the done button
            // must be listed as disabled.
            Assert.Contains("[appbar] 0:done(disabled)", screen);
            // Ticking the terms box enables the button; the confirmation message box is written to
            // Output, not to the screen.
            screen = phone.Do("check Ischeck", "appbar 0");
            Assert.Contains("[MessageBox] BRIVERIA WebStorage: A verification e-mail has been sent", phone.Output.ToString());
            Assert.StartsWith("== FenbeTec.Views.Login", screen);
        }

        [Fact]
        public void RegisterRefusesBadFormsAndATakenId()
        {
            Phone phone = new Phone();
            // The refusals come in turn: "a@b" is not accepted as an e-mail, "Abc1" breaks the
            // password rule, the button tap with the repeat field empty, then mismatched repeats;
            // the second "check Ischeck" unticks the box ticked at the start, giving the terms
            // message.
            phone.Do("tap button1", "tap button1", "tap Register", "check Ischeck",
                "type txtId a@b", "type txtpassword abcdef", "appbar 0",
                "type txtId a@b.cd", "type txtpassword Abc1", "appbar 0",
                "tap RegisterButton",
                "type txtpassword abcdef", "type txtagainpassword abcdeg", "tap RegisterButton",
                "type txtagainpassword abcdef", "check Ischeck", "tap RegisterButton",
                "answer cancel", "tap RegisterButton");
            string output = phone.Output.ToString();
            Assert.Contains("[MessageBox] Please enter a valid e-mail address.", output);
            Assert.Contains("[MessageBox] The password must be 4 to 12 lowercase letters", output);
            Assert.Contains("[MessageBox] Please enter your e-mail, a password and the password again.", output);
            Assert.Contains("[MessageBox] The passwords don't match.", output);
            Assert.Contains("[MessageBox] Please read and accept the terms of use.", output);
            Assert.StartsWith("== FenbeTec.Views.Register", phone.Do("show"));

            phone.Do("check Ischeck", "tap RegisterButton", "back", "tap Register",
                "type txtId a@b.cd", "type txtpassword abcdef", "type txtagainpassword abcdef", "check Ischeck", "appbar 0");
            Assert.Contains("[MessageBox] This e-mail address is not valid or can't be registered.", phone.Output.ToString());
            Assert.StartsWith("== FenbeTec.Views.Register", phone.Do("show"));
        }

        [Fact]
        public void SignInSavesTheTokenAndOpensHome()
        {
            Phone phone = new Phone();
            string screen = phone.SignUp();
            Assert.StartsWith("== FenbeTec.Views.Home", screen);
            App app = (App)Application.Current;
            Assert.Equal("a@b.cd", app.App_Token.Id);
            // The token string is kept both inside App_Token and in App_TokenString, and the two
            // must agree.
            Assert.Equal(app.App_Token.TokenString, app.App_TokenString);
            // Phone deletes every isolated storage file before the test, so this file can only
            // come from signing in.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                Assert.True(store.FileExists("UserInfo.xml"));
        }

        [Fact]
        public void SignInRefusesEmptyFieldsAndAWrongPassword()
        {
            Phone phone = new Phone();
            phone.SignUp();
            phone.Start();
            // Start reopens Home on the stored sign-in; an "answer" is given before the command
            // that raises its prompt, so "answer ok" confirms the sign-out that "tap button1" asks
            // for in Settings.
            phone.Do("appbar 1", "answer ok", "tap button1");
            phone.Start();
            // Three tries on Login, each expected to give its own message: both fields empty, only
            // the e-mail, then a wrong password.
            phone.Do("tap button1", "tap button1", "tap Sign in", "appbar 0", "type txtId a@b.cd", "appbar 0",
                "type txtPassword abcdeg", "appbar 0");
            string output = phone.Output.ToString();
            Assert.Contains("[MessageBox] Please enter your e-mail and password.", output);
            Assert.Contains("[MessageBox] Please enter your password.", output);
            Assert.Contains("[MessageBox] Sign in failed: the e-mail or password is incorrect.", output);
            Assert.StartsWith("== FenbeTec.Views.Login", phone.Do("show"));
        }

        [Fact]
        public void StartingAgainAfterSignInOpensHome()
        {
            Phone phone = new Phone();
            phone.SignUp();
            // After a restart the stored sign-in is read back, so Home opens directly with the
            // same id and a file sort setting of 1.
            phone.Start();
            Assert.StartsWith("== FenbeTec.Views.Home", phone.Do("show"));
            Assert.Equal("a@b.cd", ((App)Application.Current).App_Token.Id);
            Assert.Equal(1, ((App)Application.Current).App_SettingFileSort);
        }

        [Fact]
        public void HomeTilesOpenTheirPagesAndBackAsksToExit()
        {
            Phone phone = new Phone();
            phone.SignUp();
            // Each row pairs a command with a fragment of the page name its screen must contain.
            string[,] tiles =
            {
                { "tap MySyncFolderTile", "HomePageItem1.MySyncFolder" }, { "tap BackUpDataTile", "HomePageItem1.BackedUpDataPage" },
                { "tap MyCollectionTile", "HomePageItem1.MyCollectionPage" }, { "tap StarTile", "HomePageItem2.StarredPage" },
                { "tap RecentChangesTile", "HomePageItem3.RecentFile" }, { "tap MusicTile", "HomePageItem3.RecentMusic" },
                { "tap PhotoTile", "HomePageItem3.RecentPhoto" }, { "tap MySharesTile", "HomePageItem4.MyShares" },
                { "appbar 0", "SearchPage" }, { "appbar 1", "Settings" }
            };
            for (int i = 0; i < tiles.GetLength(0); i++)
            {
                // The trailing newline stops a fragment from matching a longer page name that
                // begins with it.
                Assert.Contains(tiles[i, 1] + "\n", phone.Do(tiles[i, 0]));
                Assert.StartsWith("== FenbeTec.Views.Home", phone.Do("back"));
            }
            Assert.DoesNotContain("[Exception]", phone.Output.ToString());
            // Back on Home asks first: with cancel the app stays on Home, with ok it ends.
            phone.Do("answer cancel", "back");
            Assert.StartsWith("== FenbeTec.Views.Home", phone.Do("show"));
            phone.Do("answer ok", "back");
            Assert.True(phone.Host.Ended);
        }

        [Fact]
        public void SettingsShowsTheIdMailsSupportAndSignsOut()
        {
            Phone phone = new Phone();
            phone.SignUp();
            string screen = phone.Do("appbar 1");
            Assert.Contains("UserId: a@b.cd", screen);
            // The support link composes an e-mail whose subject carries the signed-in id.
            phone.Do("tap SupportLink");
            Assert.Contains("[Email] to: support@mailbox.example, subject: BRIVERIA WebStorage support request (a@b.cd)", phone.Output.ToString());
            // A cancelled sign-out keeps the app running; the next tap ends it, and a restart then
            // shows the first-run pages because the stored sign-in is gone.
            phone.Do("answer cancel", "tap button1");
            Assert.False(phone.Host.Ended);
            phone.Do("tap button1");
            Assert.True(phone.Host.Ended);
            phone.Start();
            Assert.StartsWith("== FenbeTec.Views.OOBE.OOBEPage1", phone.Do("show"));
        }

        [Fact]
        public void ANewTokenIsKeptInTheSettingsStore()
        {
            Model.Token token = new Model.Token { Id = "a@b.cd", TokenString = "t1" };
            Model.TokenDataStore.Token = token;
            // Assert.Same requires the stored value to be this very instance under the SGW.TOKEN
            // key.
            Assert.Same(token, IsolatedStorageSettings.ApplicationSettings["SGW.TOKEN"]);
        }

        [Fact]
        public void TheProvisionIsWellFormedXml()
        {
            // XElement.Parse throws on XML that is not well-formed, which fails the test before
            // the asserts run.
            XElement provision = XElement.Parse(new Model.Provision().toXml());
            Assert.Equal("provision", provision.Name.LocalName);
            Assert.Equal("0", provision.Element("clienttype").Value);
        }
    }
}
