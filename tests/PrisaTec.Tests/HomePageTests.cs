/*
 * Signs in anonymously through a PhoneSession, drives HomePage with the screen commands and checks
 * the text that Run gives back. Each test gets a fresh session, and the constructor gives the
 * shared server fresh default data, so a server flag that one test flips, such as Is2020 or
 * AllowAnonymousAccess, starts over in the next. Steps within a test share one session, so each
 * Run starts from the screen the previous one left. xUnit calls Dispose after every test, which
 * closes the session.
 */
using System;
using PrisaTec.CommonLibrary;
using PRISATEC.CommonLibrary;
using PRISATEC.CommonLibrary.Service;
using PrisaTec.Portable;
using PrisaTec.Portable.Service;
using PrisaTec.WebServer;
using Xunit;

namespace PrisaTec.Tests
{
    /// <summary>
    /// The jobs of HomePage, its menu and the pages it opens, after an anonymous sign-in on the
    /// phone stand-in against the server stand-in.
    /// </summary>
    [Collection("Server")]
    public class HomePageTests : IDisposable
    {
        /// <summary>
        /// The web client's address up to the symbol name. Locale 1033 is English; the language
        /// test expects 1036 once French is picked.
        /// </summary>
        private const string Address = "https://localhost/InTouchWeb/?localeid=1033&iframe=true&symbol=";
        private readonly VisualisationServer server;
        private readonly PhoneSession phone = new PhoneSession();

        public HomePageTests(ServerFixture fixture)
        {
            server = fixture.Server;
            server.Data = ServerFixture.DefaultData();
        }

        public void Dispose()
        {
            phone.Dispose();
        }

        /// <summary>
        /// Starts the phone and signs in anonymously, then runs the commands in order and returns
        /// what they wrote.
        /// </summary>
        private string SignIn(params string[] commands)
        {
            phone.Start().SignInAnonymously();
            return phone.Run(commands);
        }

        [Fact]
        public void Menu_OpensSymbolsFromTheTreeAndTheSearch_AndThePages()
        {
            // Tapping menu toggles the drawer open, so show walks the menu page too. A child row
            // has four extra spaces after "item:", which is level 2: its label margin of 40 to 59,
            // divided by 20.
            string menu = SignIn("tap menu", "show");
            Assert.Contains("item: \"Plant\"", menu);
            Assert.Contains("item:     \"Boiler1\"", menu);

            // type empties the entry and then adds one character at a time, so the search sees b,
            // bo, boi and boil in turn. The filtered tree drops Plant but keeps Boiler2 at the
            // same depth.
            string found = phone.Run("type searchSymbol boil", "show");
            Assert.DoesNotContain("\"Plant\"", found);
            Assert.Contains("item:     \"Boiler2\"", found);

            // Find falls back to the row's text, ignoring case, and the tap sets the list's
            // SelectedItem to that row.
            Assert.Contains("page: WebClientPage \"Boiler2\"", phone.Run("tap Boiler2"));
            // The web view has no x:Name, so show prints its type name, AuthWebView, and then its
            // URL: Address plus the symbol.
            Assert.Contains("AuthWebView: " + Address + "Boiler2", phone.Run("show"));
            Assert.Contains("page: HelpPage \"Help\"", phone.Run("tap menu", "tap Help"));
        }

        [Fact]
        public void Language_APickIsSavedAndReloadsWithItsLocale_ACancelKeepsIt()
        {
            // "(dialog open)" means the picker holds focus after btnlanguage, and English is its
            // choice before any pick.
            Assert.Contains("LanguagePicker Picker: [English, French] choice: English (dialog open)", SignIn("tap btnlanguage", "show"));

            // pick sets SelectedIndex and sends Ok_Clicked. The page then reloads with locale 1036
            // and saves both the LCID and the language name.
            Assert.Contains("AuthWebView: https://localhost/InTouchWeb/?localeid=1036&iframe=true&symbol=Overview", phone.Run("pick LanguagePicker French", "show"));
            Assert.Equal("1036", phone.Saved(MainPage.LCID));
            Assert.Equal("French", phone.Saved(MainPage.USER_CONFIGURED_LANGUAGE));

            // cancel sends Cancel_Clicked, and the address keeps the locale of the earlier pick.
            Assert.Contains("localeid=1036&iframe=true&symbol=Overview", phone.Run("tap btnlanguage", "cancel LanguagePicker", "show"));
        }

        [Fact]
        public void Language_IsNotOfferedByA2020Server()
        {
            // A 2020 server gets no language button and a path-style symbol address instead of the
            // query form.
            server.Data.Is2020 = true;

            string screen = SignIn("show");
            Assert.DoesNotContain("btnlanguage", screen);
            Assert.Contains("AuthWebView: https://localhost/InTouchWeb/api/symbol/Overview", screen);
        }

        [Fact]
        public void FullScreen_HidesTheBarAndTheMenuUntilBack()
        {
            // With the bar hidden, show lists no toolbar items, and the drawer is not presented.
            string hidden = SignIn("tap fullscreen", "show");
            Assert.Contains("bar: hidden", hidden);
            Assert.DoesNotContain("menu:", hidden);

            // No modal is open, so back goes to the main page. Afterwards the fullscreen item is
            // in the bar again and the menu heading shows, so the drawer is presented.
            string back = phone.Run("back", "show");
            Assert.Contains("fullscreen ToolbarItem", back);
            Assert.Contains("menu: HomePageMaster", back);
        }

        [Fact]
        public void FullScreen_SavedFlagHidesTheBarOnAppearing()
        {
            // Saved before sign-in, so HomePage finds the flag when it appears.
            phone.Save(MainPage.ISFULLSCREEN, "True");

            Assert.Contains("bar: hidden", SignIn("show"));
        }

        [Fact]
        public void LogOut_FromWebClientAndMapReturnsToSignIn()
        {
            Assert.Contains("page: ConfigurePage", SignIn("tap ToolbarItem1"));
            // The second run signs in again from ConfigurePage, opens Map from the menu and taps
            // the map's bar item, which also ends at ConfigurePage.
            Assert.Contains("page: ConfigurePage", phone.Run("tap chkAllowAnynomus", "tap btnOK", "tap menu", "tap Map", "tap Item 1"));
        }

        [Fact]
        public void Map_SendsThePositionToItsScriptAndItsScanItemOpensScanPage()
        {
            // PHONE_LOCATION holds latitude,longitude; the asserts below find each value written
            // into the map's script.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "52.5,13.25");
            phone.Save(MainPage.USER_CONFIGURED_LANGUAGE, "French");

            string map = SignIn("tap menu", "tap Map");
            Assert.Contains("reload: http://localhost/InTouchWeb/api/map", map);
            Assert.Contains("Latitude = 52.5;", map);
            Assert.Contains("Longitude = 13.25;", map);
            Assert.Contains("reload: http://localhost/InTouchWeb/api/map", phone.Run("tap Refresh"));

            // Location switched off: the map shows with no position.
            Environment.SetEnvironmentVariable("PHONE_LOCATION", "off");
            // With location off the map still reloads, and no "crash:" line appears (Screen.Run
            // writes one when an InvalidOperationException leaves a command).
            string off = phone.Run("tap menu", "tap Map");
            Assert.Contains("reload: http://localhost/InTouchWeb/api/map", off);
            Assert.DoesNotContain("crash:", off);
            // The map page's Scan item opens the app's ScanPage; the menu's Scan opens the scanner
            // page itself.
            Assert.Contains("page: ScanPage \"Scan\"", phone.Run("tap Scan"));
        }

        [Fact]
        public void Scan_ShowsTheSymbolOnceAndTheButtonScansAgain()
        {
            Assert.Contains("page: ZXingScannerPage", SignIn("tap menu", "tap Scan"));

            // The code stays in view for a few frames, and is shown once.
            string scanned = phone.Run("scan Boiler1", "show");
            Assert.Contains("reload: http://localhost/InTouchWeb/api/symbol/Boiler1", scanned);
            Assert.Contains("scannedsymbol Label: \"Boiler1\"", scanned);
            Assert.DoesNotContain("crash:", scanned);

            // Scanning the same code again after the Scan button gives no reload, while a new code
            // does. scan takes the whole rest of the line as the code, so "A 1/2" goes into the
            // URL as A%201%2F2.
            Assert.DoesNotContain("reload:", phone.Run("tap Scan", "scan Boiler1"));
            Assert.Contains("reload: http://localhost/InTouchWeb/api/symbol/A%201%2F2", phone.Run("tap Scan", "scan A 1/2"));

            // A server signed in to over https serves the scanned symbol over https too.
            phone.On(() => Constants.IsHttps = true);
            Assert.Contains("reload: https://localhost/InTouchWeb/api/symbol/Boiler2", phone.Run("tap menu", "tap Scan", "scan Boiler2"));
            Constants.IsHttps = false;
        }

        [Fact]
        public void Help_CallsTheTypedNumber()
        {
            // The number typed into entryPhoneNumber comes back as an "opened:" line with a tel:
            // URI.
            Assert.Contains("opened: tel:0123456789", SignIn("tap menu", "tap Help", "type entryPhoneNumber 0123456789", "tap btnOK"));
        }

        [Fact]
        public void NavigationService_ReadsTheLanguagesWithCredentialsAndWithAToken()
        {
            // Each chain sets the page's static field and the matching Constants value. With
            // anonymous access off, the language calls below need these credentials.
            ConfigurePage.serverName = Constants.IPAddress = "localhost";
            ConfigurePage.webSite = Constants.Website = "InTouchWeb";
            ConfigurePage.userName = Constants.UserName = "operator";
            ConfigurePage.password = Constants.Password = "operator1";
            server.Data.AllowAnonymousAccess = false;

            Assert.Equal("French", NavigationService.GetLanguages(true)[1].value);
            // A token the server issued makes the updated call return the languages with their
            // LCIDs. A made-up token gives an empty list, and the token is emptied last because
            // Constants is static.
            Constants.BearerToken = ServiceTools.GetToken(new RestServiceHelper().GetToken());
            Assert.Equal(1036, NavigationService.GetLanguagesUpdated(true)[1].id);

            Constants.BearerToken = "forged";
            Assert.Empty(NavigationService.GetLanguagesUpdated(true));
            Constants.BearerToken = "";
        }
    }
}
