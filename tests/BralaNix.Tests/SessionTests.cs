/*
 * Checks sign-in and session handling end to end: each test starts a phone against an in-process
 * server on TestData and drives the pages by taps and typing. Home waits for the loaded home page,
 * and LogOut goes through the menu and confirms. Several tests call Restart on the same data
 * folder to see what the app kept between starts.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Android.Device;
using Xunit;

namespace BralaNix.Tests
{
    /// <summary>Jobs 2, 3, 12 (log out), 13, 14 and 15: sign-in and the session, on the device against the server.</summary>
    public class SessionTests
    {
        /// <summary>
        /// Exact popup text shown after the server refuses an expired session.
        /// </summary>
        const string Expired = "Session has been expired, please login again.";

        static string Home(TestApp app) => app.Phone.WaitFor("Cars Washed");

        /// <summary>
        /// Taps Menu, then Log Out, then Yes on the confirmation, and returns the screen that
        /// follows.
        /// </summary>
        static string LogOut(Phone phone)
        {
            phone.Tap("Menu");
            phone.Tap("Log Out");
            return phone.Yes();
        }

        [Fact]
        public async Task LogInOpensHomeWithTheUserNameElseShowsTheServersMessage()
        {
            // A server that cannot be reached: its port is closed again at once.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port; once the listener stops, nothing listens
            // there, so the request fails outright.
            listener.Start();
            int closed = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var offServer = Phone.Start($"http://127.0.0.1:{closed}/api/"))
                Assert.Contains("Unable to process your request.\n[OK]", TestApp.LogIn(offServer, TestData.Owner, TestData.OwnerPassword));

            await using var app = await TestApp.StartAsync();
            var phone = app.Phone;

            // Each failed attempt leaves a popup that OK must dismiss before the next try.
            Assert.Contains("Invalid username or password.", app.LogIn(password: "Owner#2"));
            phone.Tap("OK");
            Assert.Contains("Invalid organization code.", app.LogIn(code: "nosuch"));
            phone.Tap("OK");
            // An empty field keeps Log In off, so "Please enter ..." cannot be reached by a tap.
            phone.Type("Type your organization code", TestData.Customer);
            // Only the username is empty here, since the earlier attempts already filled the
            // password.
            Assert.EndsWith("[Log In] (disabled)", phone.Type("username", ""));

            Assert.StartsWith("== HomePage ==", app.LogIn());
            Home(app);
            string menu = phone.Tap("Menu");
            Assert.StartsWith("== MenuPage ==", menu);
            // A fresh Build gives the same owner the server loaded, user 21.
            var owner = TestData.Build().Customers[0].Users[0];
            Assert.Contains("(image Client_Logo)\n" + owner.UserName + "\nUser Id: " + owner.UserId, menu);
        }

        [Fact]
        public async Task RememberMeRefillsTheFieldsOnTheNextStart()
        {
            await using var app = await TestApp.StartAsync();
            // Ticks Remember me before logging in.
            app.Phone.Tap("radiobtn");
            app.LogIn();
            Home(app);
            LogOut(app.Phone);
            // The password is kept in the phone's secure storage, not in the app's properties.
            Assert.False(Phone.LoadProperties(app.DataFolder).ContainsKey("Password"));

            // Restart keeps the data folder, so the refilled fields come from what was kept there;
            // the password shows one star per character.
            string screen = app.Restart().Screen();
            Assert.Contains("entry username: " + TestData.Owner, screen);
            Assert.Contains("entry (Type your organization code): " + TestData.Customer, screen);
            Assert.Contains("entry passwordtxt: " + new string('*', TestData.OwnerPassword.Length), screen);
            Assert.Contains("[x] radiobtn", screen);

            // Unticks the box, then logs in with the refilled fields.
            app.Phone.Tap("radiobtn");
            Assert.StartsWith("== HomePage ==", app.Phone.Tap("Log In"));
            Home(app);
            LogOut(app.Phone);

            screen = app.Restart().Screen();
            // With the box off, the next start shows the placeholders again.
            Assert.Contains("entry username: (Type your username)", screen);
            Assert.Contains("entry passwordtxt: (Type your password)", screen);
            Assert.Contains("[ ] radiobtn", screen);
        }

        [Fact]
        public async Task ForgotPasswordChecksTheFieldsThenShowsTheDetailsAndReturns()
        {
            await using var app = await TestApp.StartAsync();
            var phone = app.Phone;

            Assert.StartsWith("== RestorePasswordPage ==", phone.Tap("Forgot Password?"));
            // No user name: the button stays off (it cannot ask for it).
            Assert.Contains("[Restore Password] (disabled)", phone.Type("emailtxt", "owner@quavavex.com"));
            phone.Type("usertxt", TestData.Owner);
            phone.Type("emailtxt", "owner@quavavex");
            // An address with no dot in its domain is refused; the one typed next passes.
            Assert.Contains("Please enter valid email address\n[Try Again]", phone.Tap("btnCP"));
            phone.Tap("Try Again");
            phone.Type("emailtxt", "owner+desk@quavavex.info");
            string details = phone.Tap("btnCP");
            Assert.StartsWith("== DetailsRestorePasswordPage ==", details);
            Assert.Contains("An email has been sent", details);
            Assert.StartsWith("== LogInPage ==", phone.Tap("Continue"));
        }

        [Fact]
        public async Task LogOutAsksThenEndsTheSavedSession()
        {
            await using var app = await TestApp.StartAsync();
            var phone = app.Phone;
            app.LogIn();
            Home(app);

            phone.Tap("Menu");
            Assert.Contains("Are you sure you want to logout?", phone.Tap("Log Out"));
            // No keeps the session, so the saved AccessToken stays.
            Assert.StartsWith("== MenuPage ==", phone.No());
            Assert.True(Phone.LoadProperties(app.DataFolder).ContainsKey("AccessToken"));

            phone.Tap("Log Out");
            Assert.StartsWith("== LogInPage ==", phone.Yes());
            // Yes removes the token, so the next start opens the log-in page.
            Assert.False(Phone.LoadProperties(app.DataFolder).ContainsKey("AccessToken"));
            Assert.StartsWith("== LogInPage ==", app.Restart().Screen());
        }

        [Fact]
        public async Task AnExpiredSessionShowsThePopupThenTheLogInPage()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            Home(app);

            // From here the server turns down the saved session, and the next Reload runs into
            // that.
            app.Server.ExpireSessions();
            Assert.Contains(Expired + "\n[OK]", app.Phone.Tap("Reload"));
            Assert.StartsWith("== LogInPage ==", app.Phone.Tap("OK"));
            // A restart also opens the log-in page, so the session was not kept.
            Assert.StartsWith("== LogInPage ==", app.Restart().Screen());
        }

        [Fact]
        public async Task BackOnHomeAsksToExit()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            Home(app);

            Assert.Contains("Are you sure you want to exit the application?", app.Phone.Back());
            Assert.StartsWith("== HomePage ==", app.Phone.No());
            // No neither ends nor kills the app; only the later Yes does.
            Assert.False(app.Phone.Ended);
            app.Phone.Back();
            app.Phone.Yes();
            Assert.True(app.Phone.Killed);
        }

        [Fact]
        public async Task OfflineLogInAndHomeLoadSayInternetNotAvailable()
        {
            await using var app = await TestApp.StartAsync();
            var phone = app.Phone;
            // With the network gone, log-in stops at the popup.
            phone.Offline();
            Assert.Contains("Internet not available\n[OK]", app.LogIn());
            phone.Tap("OK");
            phone.Online();
            // The fields are still filled, so tapping Log In again is enough.
            phone.Tap("Log In");
            Home(app);

            phone.Offline();
            phone.Tap("Menu");
            // Back from the menu loads home again, which offline shows the same popup.
            Assert.Contains("Internet not available\n[OK]", phone.Back());
        }
    }
}
