using System;
using System.IO;
using System.Threading.Tasks;
using Android.Device;
using BralaNix.Server;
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
            string data = Path.Combine(Path.GetTempPath(), "bralanix-start-" + Guid.NewGuid().ToString("N"));
            try
            {
                await using var server = await ServerHost.StartAsync();

                // A log-in saves the session's access token in the app's data folder.
                using (var phone = Phone.Start(server.BaseUrl, data))
                {
                    phone.Type("username", "owner");
                    phone.Type("Type your organization code", "quavavex");
                    phone.Type("passwordtxt", "Quava#Owner1");
                    Assert.StartsWith("== HomePage ==", phone.Tap("Log In"));
                }
                Assert.True(Phone.LoadProperties(data).ContainsKey("AccessToken"));

                using (var phone = Phone.Start(server.BaseUrl, data))
                {
                    string screen = phone.Screen();
                    Assert.StartsWith("== HomePage ==", screen);
                    Assert.Contains("All Locations", screen);
                }
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }
    }
}
