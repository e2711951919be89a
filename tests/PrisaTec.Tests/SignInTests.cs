/*
 * Starts the app's sign-in page on a PhoneSession and checks its rules through the screen listing,
 * the alerts and the saved settings. Values written with phone.Save before Start act as an earlier
 * run's settings, and phone.Saved reads back what the page kept. The constructor resets the
 * server's data per test, so a test can turn off anonymous access or switch to the 2020 reply
 * format without touching the others. Steps within one test share a session, so entries keep their
 * text between Run calls.
 */
using System;
using System.Linq;
using PrisaTec.Portable;
using PrisaTec.WebServer;
using Xunit;

namespace PrisaTec.Tests
{
    /// <summary>
    /// The sign-in page's jobs, run on the phone stand-in against the server stand-in.
    /// </summary>
    [Collection("Server")]
    public class SignInTests : IDisposable
    {
        /// <summary>
        /// Alerts are written as title | message | button. This one ends any user sign-in that the
        /// server accepts.
        /// </summary>
        private const string LicenceAlert = "alert: InTouch | The server has no licence for mobile access. | Cancel";
        private readonly VisualisationServer server;
        private readonly PhoneSession phone = new PhoneSession();

        public SignInTests(ServerFixture fixture)
        {
            server = fixture.Server;
            server.Data = ServerFixture.DefaultData();
        }

        public void Dispose()
        {
            phone.Dispose();
        }

        [Fact]
        public void Appearing_RestoresWhatWasSavedAndTheSitesUsedBefore()
        {
            phone.Save(MainPage.ITSERVERNAME, "localhost");
            phone.Save(MainPage.ITUSERNAME, "operator");
            phone.Save(MainPage.ITPASSWORD, "operator1");
            phone.Save(MainPage.WEBSITE, "Other");
            phone.Save(MainPage.ISFULLSCREEN, "True");
            // A list with an empty first entry and a repeat. The picker below shows InTouchWeb and
            // Other once each.
            phone.Save(MainPage.WEBSITELIST, ",Other,InTouchWeb,Other");

            // btnOpenWebSite opens the site picker, so show lists its items.
            string screen = phone.Start().Run("tap btnOpenWebSite", "show");

            Assert.Contains("entryServerName RadEntry: \"localhost\"", screen);
            Assert.Contains("entryUserName RadEntry: \"operator\"", screen);
            // operator1 has nine characters, so the password entry shows nine stars.
            Assert.Contains("entryPassword RadEntry: \"*********\"", screen);
            Assert.Contains("chkFullScreen RadCheckBox: [x]", screen);
            Assert.Contains("pickerWebSites Picker: [InTouchWeb, Other]", screen);
            // ReadConfig splits the configured bar items by page.
            Assert.Equal(new[] { "Map" }, phone.On(() => ConfigurePage.mapHorizontalItems.Select(i => i.Page).ToArray()));
            Assert.Equal(new[] { "WebClient" }, phone.On(() => ConfigurePage.webHorizontalItems.Select(i => i.Page).ToArray()));
        }

        [Fact]
        public void SitePicker_CopiesThePickIntoTheSiteEntryAndCloses()
        {
            phone.Save(MainPage.WEBSITELIST, ",Other");
            phone.Start();

            // The picker opens focused, with InTouchWeb chosen.
            Assert.Contains("pickerWebSites Picker: [InTouchWeb, Other] choice: InTouchWeb (dialog open)", phone.Run("tap btnOpenWebSite", "show"));
            // The second time the first item is chosen already, so only the picker's Unfocused
            // handler hides it when the dialog is cancelled.
            Assert.DoesNotContain("pickerWebSites", phone.Run("cancel pickerWebSites", "tap btnOpenWebSite", "cancel pickerWebSites", "show"));

            // A pick copies Other into entryWebSite and hides the picker again.
            string screen = phone.Run("tap btnOpenWebSite", "pick pickerWebSites Other", "show");
            Assert.Contains("entryWebSite RadEntry: \"Other\"", screen);
            Assert.DoesNotContain("pickerWebSites", screen);
        }

        [Fact]
        public void EntryRules_CapTheLengthAndStripWhatIsNotAllowed()
        {
            // Each type line keeps everything after the entry name, spaces included, and types it
            // one character at a time, so the entry's rules see every keystroke.
            string screen = phone.Start().Run(
                "type entryServerName my- host:80/x",
                "type entryUserName plant\\op{er}a~tor é",
                "type entryPassword " + new string('p', 40),
                "show");

            // In the server name the space and the slash go, while the hyphen and the colon stay.
            // In the user name the braces, the tilde and é go, while the backslash and the space
            // stay. The 40-character password is cut to 32.
            Assert.Contains("entryServerName RadEntry: \"my-host:80x\"", screen);
            Assert.Contains("entryUserName RadEntry: \"plant\\operator \"", screen);
            Assert.Contains("entryPassword RadEntry: \"" + new string('*', 32) + "\"", screen);
        }

        [Fact]
        public void AnonymousCheckBox_SwitchesTheCredentialEntries()
        {
            phone.Start();

            // Ticking the box disables both credential entries, so Find writes "not enabled"
            // instead of typing.
            Assert.Contains("not enabled: entryUserName", phone.Run("tap chkAllowAnynomus", "type entryUserName operator"));
            Assert.Contains("not enabled: entryPassword", phone.Run("type entryPassword operator1"));
            // A second tap unticks the box, and the entry takes text again.
            Assert.Contains("entryUserName RadEntry: \"operator\"", phone.Run("tap chkAllowAnynomus", "type entryUserName operator", "show"));
        }

        [Fact]
        public void Clear_EmptiesTheEntriesAndForgetsWhatWasSaved()
        {
            phone.Save(MainPage.ITSERVERNAME, "localhost");
            phone.Save(MainPage.ISFULLSCREEN, "True");
            phone.Save(MainPage.WEBSITELIST, ",Other");

            // After btnClear, the empty entries show their placeholders in brackets, and the saved
            // keys read back null.
            string screen = phone.Start().Run("tap btnClear", "show");

            Assert.Contains("entryServerName RadEntry: [Server Name / IP Address]", screen);
            Assert.Contains("entryWebSite RadEntry: [Web Site Name]", screen);
            Assert.Contains("chkFullScreen RadCheckBox: [ ]", screen);
            Assert.Null(phone.Saved(MainPage.ITSERVERNAME));
            Assert.Null(phone.Saved(MainPage.WEBSITELIST));
        }

        [Fact]
        public void SignInWithAUser_SavesTheFieldsAndEndsAtTheLicenceInBothReplyFormats()
        {
            phone.Start();
            string[] signIn = { "type entryServerName localhost", "type entryUserName operator", "type entryPassword operator1", "tap btnOK" };

            Assert.Contains(LicenceAlert, phone.Run(signIn));
            Assert.Equal("localhost", phone.Saved(MainPage.ITSERVERNAME));
            // The site was never typed, yet InTouchWeb is saved in the site list after a leading
            // comma.
            Assert.Equal(",InTouchWeb", phone.Saved(MainPage.WEBSITELIST));

            server.Data.Is2020 = true;
            // The fields are still filled, so btnOK alone signs in again against the 2020 reply
            // format and gets the same alert.
            Assert.Contains(LicenceAlert, phone.Run("tap btnOK"));
            Assert.DoesNotContain("page: WebClientPage", phone.Run("show"));
        }

        [Fact]
        public void SignInRefusals_AlertWhatIsWrong()
        {
            phone.Start();

            // Nothing typed, and then no password, both give the required-fields alert. The
            // entries keep their text between runs, so each later step changes one field.
            Assert.Contains("alert: InTouch | Please fill in the required fields. | Cancel", phone.Run("tap btnOK"));
            Assert.Contains("alert: InTouch | Please fill in the required fields. | Cancel", phone.Run("type entryServerName localhost", "type entryUserName operator", "tap btnOK"));
            Assert.Contains("alert: InTouch | User name or password is incorrect. | Cancel", phone.Run("type entryPassword wrong", "tap btnOK"));
            // visitor's credentials are accepted, but the user has no access to the site.
            Assert.Contains("alert: InTouch | The user has no access to this web site. | Cancel", phone.Run("type entryUserName visitor", "type entryPassword visitor1", "tap btnOK"));
            // Names under the .invalid top-level domain never resolve, so the server cannot be
            // reached. A lone colon is refused as a server name.
            Assert.Contains("alert: InTouch | Server is unavailable. | Cancel", phone.Run("type entryServerName nosuchhost.invalid", "tap btnOK"));
            Assert.Contains("alert: InTouch | Server name is incorrect. | Cancel", phone.Run("type entryServerName :", "tap btnOK"));

            // A settings read that fails stops the sign-in.
            server.Data.AllowAnonymousAccess = false;
            server.Data.AuthSettings["UseAIM"] = false;
            // With UseAIM false in the server's auth settings, this user sign-in gets the same
            // alert that an unreachable server gives.
            string failed = phone.Run("type entryServerName localhost", "type entryPassword wrong", "tap btnOK", "show");
            Assert.Contains("alert: InTouch | Server is unavailable. | Cancel", failed);
            Assert.DoesNotContain("page: WebClientPage", failed);
        }

        [Fact]
        public void AnonymousSignIn_OpensHomePageWhereTheServerAllowsIt()
        {
            phone.Start();

            // SignInAnonymously returns the sign-in's output, which ends on the web client page.
            Assert.Contains("page: WebClientPage", phone.SignInAnonymously());
            Assert.Contains("AuthWebView: https://localhost/InTouchWeb/?localeid=1033&iframe=true&symbol=Overview", phone.Run("show"));

            server.Data.AllowAnonymousAccess = false;
            // Anonymous access is turned off while signed in, so the refusal comes only at the
            // next sign-in, after ToolbarItem1 has returned to ConfigurePage.
            Assert.Contains("page: ConfigurePage", phone.Run("tap ToolbarItem1"));
            Assert.Contains("alert: InTouch | Anonymous access is not allowed on this server. | Cancel", phone.Run("tap chkAllowAnynomus", "tap btnOK"));
        }
    }
}
