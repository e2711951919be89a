using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace PrisaTec.Portable
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// APPNAME is the alert title; the other strings are SecureStorage keys.
        /// </summary>
        public static string APPNAME = "InTouch";
        public static string ITSERVERNAME = "ITSERVERNAME";
        public static string ITUSERNAME = "ITUSERNAME";
        public static string ITPASSWORD = "ITPASSWORD";
        public static string ITSYMBOL = "ITSYMBOL";
        public static string WEBSITE = "WEBSITE";
        public static string ISFULLSCREEN = "FULLSCREEN";
        public static string LCID = "LCID";
        public static string USER_CONFIGURED_LANGUAGE = "English";
        public static string WEBSITELIST = "WEBSITELIST";

        /// <summary>
        /// ServerName and WebSite hold the last loaded or saved values and are used to build scan
        /// URLs.
        /// </summary>
        private string ServerName;
        private string WebSite;
        /// <summary>
        /// While non-empty, the next appearance loads this address instead of the stored site.
        /// </summary>
        private string scannedUrl = string.Empty;

        public MainPage()
        {
            InitializeComponent();
            MyWebView.IsVisible = false;
            loginGrid.IsVisible = false;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (string.IsNullOrEmpty(scannedUrl))
                {
                    // Each chained assignment fills both the entry and the cached field.
                    entryServerName.Text = ServerName = await SecureStorage.GetAsync(ITSERVERNAME);
                    entryUserName.Text = await SecureStorage.GetAsync(ITUSERNAME);
                    entryPassword.Text = await SecureStorage.GetAsync(ITPASSWORD);
                    entryWebSiteName.Text = WebSite = await SecureStorage.GetAsync(WEBSITE);

                    // A null or empty server leaves the web view hidden and shows the grid.
                    if (string.IsNullOrEmpty(entryServerName.Text))
                    {
                        loginGrid.IsVisible = true;
                        return;
                    }

                    MyWebView.IsVisible = true;
                    MyWebView.Source = string.Format("http://{0}/{1}", ServerName, WebSite);
                    return;
                }

                MyWebView.Source = scannedUrl;
                // Cleared so that later appearances return to the stored settings.
                scannedUrl = string.Empty;
            }
            catch (Exception ex)
            {
                await DisplayAlert(APPNAME, ex.Message, "Cancel");
            }
        }

        private async void ButtonOK_Clicked(object sender, EventArgs e)
        {
            try
            {
                // All four values are stored before the fields and view change, so a failing write
                // leaves them untouched and only shows the alert.
                await SecureStorage.SetAsync(ITSERVERNAME, entryServerName.Text);
                await SecureStorage.SetAsync(ITUSERNAME, entryUserName.Text);
                await SecureStorage.SetAsync(ITPASSWORD, entryPassword.Text);
                await SecureStorage.SetAsync(WEBSITE, entryWebSiteName.Text);

                ServerName = entryServerName.Text;
                WebSite = entryWebSiteName.Text;

                loginGrid.IsVisible = false;
                MyWebView.IsVisible = true;
                MyWebView.Source = string.Format("http://{0}/{1}", entryServerName.Text, entryWebSiteName.Text);
            }
            catch (Exception ex)
            {
                await DisplayAlert(APPNAME, ex.Message, "Cancel");
            }
        }

        /// <summary>
        /// The entries keep their last values, so the grid reopens prefilled.
        /// </summary>
        private void BtnConfigure_Clicked(object sender, EventArgs e)
        {
            MyWebView.IsVisible = false;
            loginGrid.IsVisible = true;
        }

        private async void BtnMap_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The map page loads before the location lookup, whatever that lookup returns.
                MyWebView.Source = string.Format("http://{0}/map/map-runtime-debug.html", "mapserver.example:55601");

                // Medium accuracy with a ten-second timeout; a null location or any exception
                // leaves lblLocation unchanged.
                var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
                var location = await Geolocation.GetLocationAsync(request);
                if (location != null)
                {
                    Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    lblLocation.Text = "Latitude: " + location.Latitude.ToString() + " Longitude: " + location.Longitude.ToString();
                }
            }
            catch (FeatureNotSupportedException)
            {
            }
            catch (FeatureNotEnabledException)
            {
            }
            catch (PermissionException)
            {
            }
            catch (Exception)
            {
            }
        }

        private async void BtnScanner_Clicked(object sender, EventArgs e)
        {
            var scannerPage = new ZXingScannerPage();
            await Navigation.PushModalAsync(scannerPage);
            // The handler is attached after the push completes, and scanning stops on the first
            // result.
            scannerPage.OnScanResult += (result) =>
            {
                scannerPage.IsScanning = false;
                ScannerPage_OnScanResult(result);
            };
        }

        private void ScannerPage_OnScanResult(ZXing.Result result)
        {
            // Navigation and label updates run on the UI thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Set before the pop, whose Appearing shows it.
                scannedUrl = string.Format("http://{0}/{1}/api/symbol/{2}", ServerName, WebSite, Uri.EscapeDataString(result.Text));
                await Navigation.PopModalAsync();
                lblLocation.Text = result.Text;
            });
        }

        private void BtnWebClient_Clicked(object sender, EventArgs e)
        {
        }

        private void BtnHelp_Clicked(object sender, EventArgs e)
        {
        }

        private void BtnCancel_Clicked(object sender, EventArgs e)
        {
            // Deletes every stored value, so the next appearance finds no server and shows the
            // login grid.
            SecureStorage.RemoveAll();
        }
    }
}
