using System.Threading.Tasks;
using Android.Device;
using Xunit;

namespace BralaNix.Tests
{
    /// <summary>Job 1: the app starts from the launcher, as on a phone.</summary>
    public class StartTests
    {
        [Fact]
        public void NoSavedSessionOpensTheLogInPage()
        {
            // The log-in page calls no service, so no server is needed.
            using (var phone = Phone.Start())
            {
                string screen = phone.Screen();

                Assert.StartsWith("== LogInPage ==", screen);
                Assert.Contains("entry username: (Type your username)", screen);
                Assert.Contains("entry (Type your organization code)", screen);
                Assert.Contains("entry passwordtxt: (Type your password)", screen);
                Assert.Contains("[ ] radiobtn\nRemember me", screen);
                Assert.Contains("Forgot Password?", screen);
                Assert.Contains("[Log In] (disabled)", screen);

                phone.Type("username", "owner");
                phone.Type("Type your organization code", "quavavex");
                screen = phone.Type("passwordtxt", "secret");

                Assert.Contains("entry passwordtxt: ******", screen);
                Assert.EndsWith("[Log In]", screen);
            }
        }

        [Fact]
        public async Task ASavedAccessTokenOpensTheHomePage()
        {
            await using var app = await TestApp.StartAsync();

            // A log-in saves the session's access token in the app's data folder.
            Assert.StartsWith("== HomePage ==", app.LogIn());
            Assert.True(Phone.LoadProperties(app.DataFolder).ContainsKey("AccessToken"));

            string screen = app.Restart().Screen();
            Assert.StartsWith("== HomePage ==", screen);
            Assert.Contains("All Locations", screen);
        }
    }
}
