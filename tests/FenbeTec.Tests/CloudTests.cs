/*
 * Checks that folders in the cloud store outlive an app restart, and that a signed-in token stops
 * working once the cloud store is pointed at a new empty folder.
 */
using System;
using System.IO;
using Xunit;

namespace FenbeTec.Tests
{
    public class CloudTests
    {
        [Fact]
        public void TheAccountsFoldersStayForTheNextStart()
        {
            Phone phone = new Phone();
            phone.SignUp();
            phone.Do("tap MySyncFolderTile", "appmenu 1", "input Docs");
            phone.Start();
            Assert.Contains("| Docs |", phone.Do("tap MySyncFolderTile"));
        }

        [Fact]
        public void AServiceThatNoLongerKnowsTheTokenRefusesIt()
        {
            Phone phone = new Phone();
            phone.SignUp();
            // The new folder has no record of the account, so the next listing is expected to
            // report a failed sign-in.
            Environment.SetEnvironmentVariable("FENBETEC_CLOUD", Directory.CreateTempSubdirectory("fenbetec-cloud").FullName);
            phone.Do("tap MySyncFolderTile");
            Assert.Contains("[MessageBox] Sign in failed: the e-mail or password is incorrect.", phone.Output.ToString());
        }
    }
}
