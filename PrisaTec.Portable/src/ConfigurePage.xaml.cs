/*
 * Collects the server, user name, password and web-site settings, fills them in from SecureStorage
 * whenever the page appears, and on OK logs in and opens the web client. The values sit in static
 * fields and in the shared Constants class, so other code can read them without this page.
 * OnAppearing loads stored values and starts ReadConfig, which sorts configured horizontal items
 * into web and map collections. The OK handler resets every login flag, checks the input, saves
 * it, then runs NavigationService checks chosen by the anonymous, HTTPS, AIM and 2020 flags. Most
 * failures post an alert to the main thread and end the attempt; success replaces the
 * application's main page.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.Primitives;
using PrisaTec.CommonLibrary;
using System.Net;
using System.Threading;
using PrisaTec.Portable.HorizontalListView;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PRISATEC.CommonLibrary.Service;
using Xamarin.Essentials;
using PrisaTec.Portable.Configuration;
using PrisaTec.Portable.Service;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigurePage : ContentPage
    {
        /// <summary>
        /// Static so the last loaded or typed values can be read without a page instance;
        /// OnAppearing and ButtonOK_Clicked assign them.
        /// </summary>
        public static string serverName;
        public static string webSite;
        public static string userName;
        public static string password;
        public static bool is2020Build;
        public static bool isHttps;
        /// <summary>
        /// Comma-separated list of web sites read from storage in OnAppearing; OK saves it again
        /// with the current web site appended.
        /// </summary>
        private string Websitelist = "";
        /// <summary>
        /// Each constructor call assigns a new collection here, so code that kept a reference to an
        /// earlier one will not see items that ReadConfig adds later.
        /// </summary>
        public static ObservableCollection<HorizontalItem> webHorizontalItems;
        public static ObservableCollection<HorizontalItem> mapHorizontalItems;
        public ConfigurePage()
        {
            // Language settings are loaded and the culture applied before InitializeComponent, so
            // the culture is already set when the page's controls are built.
            Utils.getUserLanguageSettings();
            Utils.SetCulture(PrisaTec.CommonLibrary.Constants.UserConfiguredLanguage);
            InitializeComponent();
            webHorizontalItems = new ObservableCollection<HorizontalItem>();
            mapHorizontalItems = new ObservableCollection<HorizontalItem>();

            try
            {
                // Both messages only unfocus the web-site picker, which raises
                // pickerWebSites_Unfocused and hides it again.
                MessagingCenter.Subscribe<object>(this, "Ok_Clicked", (sender) => {
                    pickerWebSites.Unfocus();
                });
                MessagingCenter.Subscribe<object>(this, "Cancel_Clicked", (sender) => {
                    pickerWebSites.Unfocus();
                });
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        /// <summary>
        /// Runs each time the page is shown, so entries, the full-screen box and the picker are
        /// refreshed from storage on every appearance.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Each read fills both the entry and the matching static field; SecureStorage
                // returns null for a key that was never saved.
                entryServerName.Text = serverName = await SecureStorage.GetAsync(MainPage.ITSERVERNAME);
                entryUserName.Text = userName = await SecureStorage.GetAsync(MainPage.ITUSERNAME);
                entryPassword.Text = password = await SecureStorage.GetAsync(MainPage.ITPASSWORD);
                entryWebSite.Text = webSite = await SecureStorage.GetAsync(MainPage.WEBSITE);

                // OK saves this value with bool ToString, which gives "True" or "False", so the
                // comparison below ignores case to match "True".
                var isFullScreen = await SecureStorage.GetAsync(MainPage.ISFULLSCREEN);
                Utils.getUserLanguageSettings();
                // A missing key leaves the checkbox in its current state.
                if (isFullScreen != null)
                    chkFullScreen.IsChecked = isFullScreen.Equals("true", StringComparison.OrdinalIgnoreCase);


                // Only the entry gets the default name; the static webSite stays empty until OK
                // copies the entry into it.
                if (string.IsNullOrEmpty(webSite))
                {
                    entryWebSite.Text = "InTouchWeb";
                }
                // ReadConfig is async void and is not awaited, so its work after its first await
                // finishes after this method has moved on.
                ReadConfig();
                // Worked example: a stored ",A,B,A" splits into "", "A", "B", "A"; Distinct gives
                // "", "A", "B"; dropping empties leaves "A" and "B".
                Websitelist = await SecureStorage.GetAsync(MainPage.WEBSITELIST);
                if (!string.IsNullOrEmpty(Websitelist))
                {
                    string[] Weblist = Websitelist.Split(',');
                    Weblist = Weblist.Distinct().ToArray();
                    Weblist = Weblist.Where(x => !string.IsNullOrEmpty(x)).ToArray();
                    for (int i = 0; i < Weblist.Count(); i++)
                    {
                        // Picker items stay between appearances, so a site is only added if it is
                        // not already there.
                        if (!pickerWebSites.Items.Contains(Weblist[i]))
                        {
                            pickerWebSites.Items.Add(Weblist[i]);
                        }
                      }
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(MainPage.APPNAME, ex.Message, AppResources.Cancel);
            }
        }

        /// <summary>
        /// Entries are copied into the statics on the UI thread, the busy indicator is shown, and
        /// the whole check sequence then runs inside Task.Run. Each return inside that lambda only
        /// ends the lambda, so the finally block still clears the busy indicator.
        /// </summary>
        async void ButtonOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                serverName = entryServerName.Text;
               
                userName = entryUserName.Text;
                password = entryPassword.Text;
                BusyIndicator.IsBusy = true;
               
                // The NavigationService calls below are synchronous, so running them on a worker
                // thread leaves the UI free; every alert and the page change are posted back with
                // BeginInvokeOnMainThread.
                await Task.Run(() => {
                // The typed values go into Constants, and every login flag is reset so that
                // results of an earlier attempt cannot carry into this one.
                PrisaTec.CommonLibrary.Constants.UserName = entryUserName.Text;
                PrisaTec.CommonLibrary.Constants.Password = entryPassword.Text;
                PrisaTec.CommonLibrary.Constants.IPAddress = entryServerName.Text;
                PrisaTec.CommonLibrary.Constants.Website = entryWebSite.Text;
                webSite = entryWebSite.Text;
                // IsAuthenticated starts true here; the check after GetScreens fails only if a
                // later call sets it to false.
                PrisaTec.CommonLibrary.Constants.IsAuthenticated = true;
                HomePageMaster.symbol = string.Empty;
                    PrisaTec.CommonLibrary.Constants.ServerErrorCount = 0;
                    PrisaTec.CommonLibrary.Constants.InvalidIPAddress = false;
                PrisaTec.CommonLibrary.Constants.ShowMultiLanguageOption = false;
                PrisaTec.CommonLibrary.Constants.BearerToken = "";
                    PrisaTec.CommonLibrary.Constants.IsHttps2020 = false;
                    PrisaTec.CommonLibrary.Constants.IsHttps = false;
                    PrisaTec.CommonLibrary.Constants.Is2020 = false;
                    PrisaTec.CommonLibrary.Constants.IsLicensed = false;
                    PrisaTec.CommonLibrary.Constants.UseAIM = false;
                    PrisaTec.CommonLibrary.Constants.IsSeverAvailable = false;
                    PrisaTec.CommonLibrary.Constants.IsAnonymus = false;
                PrisaTec.CommonLibrary.Constants.ServerErrorCount = 0;
                PrisaTec.CommonLibrary.Constants.IsAuthenticated = true;
                PrisaTec.CommonLibrary.Constants.InvalidIPAddress = false;
                PrisaTec.CommonLibrary.Constants.UseAIM = false;
                PrisaTec.CommonLibrary.Constants.IsUserhasAuth = 0;
                PrisaTec.CommonLibrary.Constants.IsHttpsValue = false;
                PrisaTec.CommonLibrary.Constants.ReadSettingsResponse = "";
                // Convert.ToBoolean turns a null IsChecked into false, so an unset box means a
                // non-anonymous login.
                PrisaTec.CommonLibrary.Constants.IsAnonymus = Convert.ToBoolean(chkAllowAnynomus.IsChecked);
                PrisaTec.CommonLibrary.Constants.AllowAnonymousAccess = false;
                    // A server name is required in every mode; returning here happens before
                    // anything is saved.
                    if (string.IsNullOrEmpty(serverName))
                    {
                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.RequiredErrorMessage, AppResources.Cancel));
                        return;
                    }
                // Non-anonymous logins also need user name and password.
                if (!PrisaTec.CommonLibrary.Constants.IsAnonymus)
                    {
                        if (string.IsNullOrEmpty(serverName)
                          || string.IsNullOrEmpty(userName)
                        || string.IsNullOrEmpty(password))
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.RequiredErrorMessage, AppResources.Cancel));
                            return;
                        }
                    }

                // These writes are started without awaiting them and before the connectivity and
                // server checks, so the settings are stored even when a later step stops the
                // login.
                SecureStorage.SetAsync(MainPage.ITSERVERNAME, entryServerName.Text);
                SecureStorage.SetAsync(MainPage.ITUSERNAME, entryUserName.Text);
                SecureStorage.SetAsync(MainPage.ITPASSWORD, entryPassword.Text);
                // The stored symbol is emptied to match HomePageMaster.symbol, which was cleared
                // above.
                SecureStorage.SetAsync(MainPage.ITSYMBOL, string.Empty);
                SecureStorage.SetAsync(MainPage.WEBSITE, entryWebSite.Text);
                SecureStorage.SetAsync(MainPage.ISFULLSCREEN, chkFullScreen.IsChecked.ToString());
                // Example: a list "A" with site "B" is saved as "A,B"; an empty list gives ",B",
                // and OnAppearing drops the empty piece and any duplicates when reading it back.
                SecureStorage.SetAsync(MainPage.WEBSITELIST, Websitelist + ","+ entryWebSite.Text);
                // Every server check below needs Internet access; any other NetworkAccess value
                // stops the attempt with the Internet error.
                NetworkAccess access = Connectivity.NetworkAccess;
                    if (access != NetworkAccess.Internet)
                    {
                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.InternetError, AppResources.Cancel));
                        return;
                    }
                    if (!Constants.IsAnonymus)
                    {
                        // The checks that follow read Constants flags reset above, so their
                        // outcome depends on what Verify and GetScreens store there.
                        NavigationService.Verify(false);
                        NavigationService.Verify(true);
                        if (Constants.InvalidIPAddress)
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.ServerError), AppResources.Cancel));
                            return;
                        }
                        // Only a count equal to exactly 2 stops the login at this step.
                        if (Constants.ServerErrorCount == 2)
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.ServerErrorMessage), AppResources.Cancel));
                            return;
                        }
                        // GetScreens runs before the authentication check because that check reads
                        // the IsAuthenticated flag left in Constants.
                        Service.NavigationService.GetScreens();
                        if (!Constants.IsAuthenticated)
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.AuthError), AppResources.Cancel));
                            return;
                        }

                        if (Constants.InvalidIPAddress)
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.ServerError, AppResources.Cancel));
                            return;
                        }
                        // When the server is reported unavailable, an empty user name gets the
                        // required-field message; otherwise the server error is shown.
                        if (!Constants.IsSeverAvailable)
                        {
                            if (string.IsNullOrEmpty(userName))
                            {
                                DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.RequiredErrorMessage), AppResources.Cancel);
                                return;
                            }
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.ServerErrorMessage), AppResources.Cancel));
                            return;
                        }
                        // A 2020 server must also report a licence before the login can go on.
                        if (Constants.Is2020 && !Constants.IsLicensed)
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.LicenseError), AppResources.Cancel));
                            return;
                        }
                        // Pre-2020 servers over HTTPS take this branch, which fetches a client id
                        // and then either an AIM token or the settings; every other case reads the
                        // settings in the else branch.
                        if (!Constants.Is2020 && Constants.IsHttps)
                        {
                            var restServiceHelper = new PRISATEC.CommonLibrary.RestServiceHelper();
                            try
                            {
                                // The raw client reply is parsed by ServiceTools, and in a
                                // non-empty result the text "oidcclient.servername" is replaced
                                // with "content". Exceptions here are ignored, so the flow goes on
                                // to the token step.
                                Constants.ClientId = restServiceHelper.GetClient();
                                Constants.ClientId = ServiceTools.GetClientId(Constants.ClientId);
                                if (!string.IsNullOrEmpty(Constants.ClientId))
                                {
                                    Constants.ClientId = Constants.ClientId.Replace("oidcclient.servername", "content");
                                }
                            }
                            catch (Exception ex)
                            {
                                ex.Message.ToString();
                            }
                            if (Constants.UseAIM)
                            {
                                // A reply containing "HTTP Error 503" clears the token; an empty
                                // reply leaves it empty, and the check below then stops the login
                                // with TokenError.
                                string oidcJsonresponse = restServiceHelper.GetToken();
                                if (oidcJsonresponse.Contains("HTTP Error 503"))
                                {
                                    Constants.BearerToken = "";
                                }
                                if (!string.IsNullOrEmpty(oidcJsonresponse))
                                {
                                    Constants.BearerToken = ServiceTools.GetToken(oidcJsonresponse);
                                    if (!Constants.IsAuthenticated)
                                    {
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.AuthError, AppResources.Cancel));
                                        return;
                                    }
                                    // IsHttps2020 is set only after a token has been parsed and
                                    // the user is still authenticated.
                                    Constants.IsHttps2020 = true;
                                }
                                if (string.IsNullOrEmpty(Constants.BearerToken))
                                {
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.TokenError, AppResources.Cancel));
                                    return;
                                }

                            }
                            else
                            {
                                // Without AIM the server is handled as 2020 over plain settings
                                // reads, so these flags are set before ReadSettings runs.
                                Constants.Is2020 = true;
                                Constants.IsHttps2020 = false;

                                try
                                {
                                    // If the first read returns nothing, it is retried over HTTPS,
                                    // and a second empty read stops the login.
                                    // IsUserhasAuth is set by ReadSettings. The values 4, 3 and 1
                                    // map to access-denied, licence and no-content errors, and any
                                    // other value lets the login continue.
                                    NavigationService.ReadSettings(Constants.IsHttps);
                                    if (string.IsNullOrEmpty(Constants.ReadSettingsResponse))
                                    {
                                        NavigationService.ReadSettings(true);
                                    }
                                    if (string.IsNullOrEmpty(Constants.ReadSettingsResponse))
                                    {
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.ServerErrorMessage), AppResources.Cancel));
                                        return;
                                    }
                                    if (Constants.IsUserhasAuth == 4)
                                    {
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.UserAccessError, AppResources.Cancel));
                                        return;
                                    }
                                    if (Constants.IsUserhasAuth == 3)
                                    {
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.LicenseError, AppResources.Cancel));
                                        return;
                                    }
                                    if (Constants.IsUserhasAuth == 1)
                                    {
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, "No Content..", AppResources.Cancel));
                                        return;
                                    }
                                }
                                catch (Exception ex)
                                {                                   
                                    // A failed read stops the login, as a reply that refuses it
                                    // does.
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(ex.Message), AppResources.Cancel));
                                    return;
                                }
                            }
                        }
                        else
                        {
                            
                            // Same settings sequence as the non-AIM branch. Example: with IsHttps
                            // false, an empty first reply from ReadSettings(false) causes a second
                            // read with true, and only a second empty reply shows the server
                            // error.
                            Constants.Is2020 = true;
                            Constants.IsHttps2020 = false;
                            try
                            {
                                NavigationService.ReadSettings(Constants.IsHttps);
                                if (string.IsNullOrEmpty(Constants.ReadSettingsResponse))
                                {
                                    NavigationService.ReadSettings(true);
                                }
                                if (string.IsNullOrEmpty(Constants.ReadSettingsResponse))
                                {
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(AppResources.ServerErrorMessage), AppResources.Cancel));
                                    return;
                                }
                                if (Constants.IsUserhasAuth == 4)
                                {
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.UserAccessError, AppResources.Cancel));
                                    return;

                                }
                                if (Constants.IsUserhasAuth == 3)
                                {
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.LicenseError, AppResources.Cancel));
                                    return;
                                }
                                if (Constants.IsUserhasAuth == 1)
                                {
                                    Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, "No Content..", AppResources.Cancel));
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {                                
                                Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, ShowErrorMsg(ex.Message), AppResources.Cancel));
                                return;
                            }
                            
                            

                        }
                    }
                    else
                    {
                        // ReadSettingsResponse was set to "" at the start of this handler and
                        // nothing sets it on the anonymous path, so this condition holds on every
                        // click and ReadSettings(true) is always called; a false result stops the
                        // login with AnonymousLoginError.
                        if (string.IsNullOrEmpty(Constants.ReadSettingsResponse) || (Constants.IsAnonymus && !Constants.AllowAnonymousAccess))
                        {
                            {
                            if(string.IsNullOrEmpty(Constants.ReadSettingsResponse))
                                if (!NavigationService.ReadSettings(true))                        
                                {
                                    
                                        Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.AnonymousLoginError, AppResources.Cancel));
                                        return;
                                    }
                                }                            
                        }
                       
                        // A successful anonymous read is handled as a 2020 server without the
                        // HTTPS token flow.
                        Constants.Is2020 = true;
                        Constants.IsHttps2020 = false;
                        if (string.IsNullOrEmpty(serverName))
                        {
                            Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.RequiredErrorMessage, AppResources.Cancel));
                            return;
                        }
                    }                   
                    // BearerToken was reset to "" at the start, so this block only runs when the
                    // AIM branch got a token. The settings are then read again with that token,
                    // and the same codes 4, 3 and 1 stop the login.
                    if (!string.IsNullOrEmpty(Constants.BearerToken))
                   {
                       int userAuthState = NavigationService.ReadSettingsUpdated(true, Constants.BearerToken);
                       if (userAuthState == 4)
                       {
                           Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.UserAccessError, AppResources.Cancel));
                           return;
                       }
                       if (userAuthState == 3)
                       {
                           Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, AppResources.LicenseError, AppResources.Cancel));
                           return;
                       }
                       if (userAuthState == 1)
                       {
                           Device.BeginInvokeOnMainThread(() => DisplayAlert(MainPage.APPNAME, "No Content..", AppResources.Cancel));
                           return;
                       }

                   }
                    // The new HomePage replaces Application.Current.MainPage instead of being
                    // pushed, so this configure page is no longer in the navigation stack.
                    Device.BeginInvokeOnMainThread(() => {
                    HomePage homePage = new HomePage();
                    homePage.Title = "Web Client";
                    WebClientPage webClientPage = new WebClientPage();
                    homePage.Detail = new NavigationPage(webClientPage)
                    {
                        BarBackgroundColor = Color.FromHex("#0f76c7"),
                        BarTextColor = Color.White
                    };
                    homePage.Detail.Title = "Web Client";
                    Application.Current.MainPage = homePage;
                });
                  
                });
            }
            catch (Exception ex)
            {
                // Exceptions escaping the Task.Run lambda arrive here through the await. When a
                // user name is set but the server name is empty, no alert is shown; otherwise the
                // message is mapped by ShowErrorMsg.
                if (!string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(serverName))
                {
                }
                else
                {
                    await DisplayAlert(MainPage.APPNAME, ShowErrorMsg(ex.Message), AppResources.Cancel);
                    
                }               
            }
            finally
            {
                // Runs after the lambda ends, whether it finished, returned early or threw.
                BusyIndicator.IsBusy = false;                
            }
        }
        /// <summary>
        /// Clears the entries and the full-screen box and removes every SecureStorage key,
        /// including the web-site list. The anonymous box, the static fields and the picker items
        /// already added are left as they are.
        /// </summary>
        private void BtnClear_Clicked(object sender, EventArgs e)
        {
            entryServerName.Text = string.Empty;
            entryUserName.Text = string.Empty;
            entryPassword.Text = string.Empty;
            entryWebSite.Text = string.Empty;
            chkFullScreen.IsChecked = false;
            SecureStorage.RemoveAll();
        }
        
        /// <summary>
        /// Awaits the configuration, then empties both collections and refills them. Pages are
        /// matched with case-sensitive string equality, so an item whose Page is neither
        /// "WebClient" nor "Map" is skipped.
        /// </summary>
        async void ReadConfig()
        {
            // The token source is never cancelled here; it only supplies a token to GetAsync.
            using (var cts = new System.Threading.CancellationTokenSource())
            {                
                 var horizontalitems = await ConfigurationManager.Instance.GetAsync(cts.Token);
                webHorizontalItems.Clear();
                mapHorizontalItems.Clear();
                foreach (var item in horizontalitems.Items)
                {
                    if (item.Page == "WebClient")
                    {
                        webHorizontalItems.Add(item);
                    }
                    if (item.Page == "Map")
                    {
                        mapHorizontalItems.Add(item);
                    }
                }                
            }           

        }

        /// <summary>
        /// Maps an exception message to a friendlier text by substring, tested in order: host-name
        /// errors, then timeouts and unreachable networks, then the codes 401, 503 and 400. Because
        /// of this order, a message containing both "Connection timed out" and "401" gives "Server
        /// is unavailable.", and any message containing the digits 401 anywhere counts as a 401. An
        /// unmatched message is returned unchanged.
        /// </summary>
        private string ShowErrorMsg(string message)
        {
            if (message.Contains("Error: NameResolutionFailure") || message.Contains("Error: ConnectFailure (No route to host)")
                || message.Contains("Malformed IPv4 address at index 0")
                || message.Contains("Invalid URI: The hostname could not be parsed")
                || message.Contains("Illegal character in host name at index 0"))
            {
                return @"Server name is incorrect.";
            }
            else if (message.Contains("Error: ConnectFailure (Connection timed out)") || message.Contains("Error: ConnectFailure (Network is unreachable)")
                || message.Contains("The operation has timed out"))
            {
                return "Server is unavailable.";
            }
            else if (message.Contains("401"))
            {
                return @"User name or password is incorrect.";
            }
            else if (message.Contains("503"))
            {
                return @"InTouch Web Service unavailable.";
            }
            else if (message.Contains("400"))
            {
                return @"No InTouch Web Client Application Found.";
            }
            else
            {
                return message;
            }
        }

        /// <summary>
        /// Copies the chosen site into the web-site entry and hides the picker again.
        /// </summary>
        private void pickerWebSites_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            pickerWebSites.IsVisible = false;
            entryWebSite.Text = pickerWebSites.SelectedItem.ToString();
        }

        /// <summary>
        /// The picker is made visible, then on the main thread it loses focus if it had it and is
        /// focused again, so the picker opens even when it was already focused.
        /// </summary>
        private void btnOpenWebSite_Clicked(object sender, EventArgs e)
        {
            pickerWebSites.IsVisible = true;
            Device.BeginInvokeOnMainThread(() =>
            {
                if(pickerWebSites.IsFocused)
                {
                    pickerWebSites.Unfocus();
                }
                pickerWebSites.Focus();
                // If the index was different, this raises pickerWebSites_SelectedIndexChanged,
                // which copies the first site into the web-site entry.
                pickerWebSites.SelectedIndex = 0;
            });
        }

        /// <summary>
        /// Hides the picker whenever it loses focus, including through the Ok and Cancel messages
        /// subscribed in the constructor, so it is only visible while open.
        /// </summary>
        private void pickerWebSites_Unfocused(object sender, FocusEventArgs e)
        {
            pickerWebSites.IsVisible = false;
        }

        private void chkAllowAnynomus_IsCheckedChanged(object sender, Telerik.XamarinForms.Primitives.CheckBox.IsCheckedChangedEventArgs e)
        {
            // Checking anonymous disables the credential entries, and unchecking enables them.
            if(!Convert.ToBoolean(chkAllowAnynomus.IsChecked))
            {
                // A null IsChecked converts to false, so it also lands in this enabling branch.
                entryUserName.IsEnabled = true;
                entryPassword.IsEnabled = true;
            }
            else
            {
                entryUserName.IsEnabled = false;
                entryPassword.IsEnabled = false;
            }
            
        }

        private void entryServerName_SizeChanged(object sender, EventArgs e)
        {
            // Keeps the web-site entry as wide as the server entry each time the server entry's
            // size changes.
            entryWebSite.WidthRequest = entryServerName.Width;
        }
    }
}
