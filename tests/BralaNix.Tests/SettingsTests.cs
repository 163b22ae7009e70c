/*
 * Checks the settings menu and its pages after an owner log-in, plus how the custom entries on the
 * log-in and change password pages are drawn. Each test starts its own TestApp and reads either
 * the screen text or the list of renderers the phone records.
 */
using System.Threading.Tasks;
using Xunit;

namespace BralaNix.Tests
{
    /// <summary>Jobs 12 and 16: the settings menu, its pages, change password and the entry styling.</summary>
    public class SettingsTests
    {
        // The head's manifest: versionName 1.0, versionCode 1.
        const string Version = "1.0.1";

        [Fact]
        public async Task TheMenuShowsTheUserAndVersionAndOpensAboutUsTermsAndPrivacy()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();

            string screen = app.Phone.Tap("Menu");
            // The menu shows the owner's name, user id 21 from TestData and the version, which is
            // the manifest's versionName and versionCode joined: 1.0 and 1 give 1.0.1.
            Assert.Contains($"{TestData.Owner}\nUser Id: 21\nv {Version}", screen);

            Assert.Contains($"App Version: {Version}", app.Phone.Tap("About Us"));
            app.Phone.Tap("Visit our website");
            // Exactly one link is opened, the website's address.
            Assert.Equal(new[] { "http://www.brightline.example/" }, app.Phone.OpenedUris());

            // The pages show the head's assets/terms.html and assets/privacy.html.
            app.Phone.Back();
            Assert.Contains("BralaNix Terms and Conditions\nBralaNix shows the owner of car-wash sites", app.Phone.Tap("Terms and Conditions"));
            app.Phone.Back();
            Assert.Contains("BralaNix Privacy Policy\nBralaNix reads your sites' figures", app.Phone.Tap("Privacy Policy"));
            // Back from each page returns to the menu.
            Assert.StartsWith("== MenuPage ==", app.Phone.Back());
        }

        [Fact]
        public async Task ChangePasswordChecksTheFieldsAndReturnsToTheMenuOnSuccess()
        {
            await using var app = await TestApp.StartAsync();
            app.LogIn();
            app.Phone.Tap("Menu");
            app.Phone.Tap("Change Password");

            // With a field empty the button stays off and a tap on it does nothing.
            app.Phone.Type("usertxt", TestData.Owner);
            string screen = app.Phone.Type("passwordtxt", "New#Pass1");
            Assert.Contains("[Change Password] (disabled)", screen);
            // A tap on the disabled button leaves the screen unchanged.
            Assert.Equal(screen, app.Phone.Tap("btnCP"));

            app.Phone.Type("repasswordtxt", "New#Pass2");
            Assert.Contains("Please enter correct confirm password.", app.Phone.Tap("btnCP"));
            Assert.StartsWith("== ChangePasswordPage ==", app.Phone.Tap("OK"));

            app.Phone.Type("repasswordtxt", "New#Pass1");
            app.Phone.Offline();
            // With the fields valid, being offline stops the change at the popup.
            Assert.Contains("Internet not available\n[OK]", app.Phone.Tap("btnCP"));
            Assert.StartsWith("== ChangePasswordPage ==", app.Phone.Tap("OK"));
            app.Phone.Online();
            screen = app.Phone.Tap("btnCP");
            Assert.StartsWith("== popup UserDialogsPopUpPage ==", screen);
            Assert.Contains("Your password has been changed successfully!", screen);
            // OK on the success popup leads back to the menu.
            Assert.StartsWith("== MenuPage ==", app.Phone.Tap("OK"));
        }

        [Fact]
        public async Task EveryCustomEntryShownGetsItsRendererWithNoLine()
        {
            // Every page sets NoLine: a plain background of the entry's colour, no stroke; the
            // right padding is 12 dp, 24 px at the device's density 2.0.
            static string Entry(string name, string input) =>
                $"CustomEntryRenderer {name}: EditText(padding 0,0,24,0; background GradientDrawable(Rectangle, color #00000000); input {input})";
            // Input types the renderer reports: plain text, and text marked as a password.
            const string text = "ClassText", password = "ClassText, TextVariationPassword";

            await using var app = await TestApp.StartAsync();
            // Equal compares the whole list in order, so an extra or a missing renderer fails the
            // test.
            Assert.Equal(new[] { Entry("username", text), Entry("Type your organization code", text), Entry("passwordtxt", password) }, app.Phone.Renderers());

            app.LogIn();
            app.Phone.Tap("Menu");
            app.Phone.Tap("Change Password");
            // After navigating, the list holds only the change password page's three entries.
            Assert.Equal(new[] { Entry("usertxt", text), Entry("passwordtxt", password), Entry("repasswordtxt", password) }, app.Phone.Renderers());
        }
    }
}
