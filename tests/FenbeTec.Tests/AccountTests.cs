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
        }
    }
}
