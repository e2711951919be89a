/*
 * Shows a map hosted on the server in a web view and passes it the device position. The map
 * address comes from the ConfigurePage settings and Constants.IsHttps. Each time the page appears,
 * it reloads the map, asks Xamarin.Essentials for a medium-accuracy fix and sends that fix into
 * the page through injected JavaScript. Picking the "Scan" item in the horizontal item list opens
 * ScanPage through HomePage. Navigations with schemes other than web schemes are handed to the
 * operating system.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Text;
using PrisaTec.CommonLibrary;
using PrisaTec.Portable.HorizontalListView;
using Xamarin.Essentials;
using System.Threading;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapPage : ContentPage
    {
        /// <summary>
        /// With a zero start and a two-second period, a timer built from these two values fires at
        /// once and then every two seconds.
        /// </summary>
        TimeSpan startTimeSpan = TimeSpan.Zero;
        TimeSpan periodTimeSpan = TimeSpan.FromSeconds(2);

        public MapPage()
        {
            InitializeComponent();

            if (Constants.IsHttps)
            {
                MyWebView.Source = string.Format("{0}://{1}/{2}/api/map", "https", ConfigurePage.serverName, ConfigurePage.webSite);
            }
            else
            {
                MyWebView.Source = string.Format("{0}://{1}/{2}/api/map", "http", ConfigurePage.serverName, ConfigurePage.webSite);
            }

            // Init HorizontalListView
            BindingContext = new HorizontalViewModel(ConfigurePage.mapHorizontalItems);
            // Messages from any HorizontalViewModel reach this handler. Only an item titled "Scan"
            // does anything, and only when the app's main page is a HomePage; otherwise the
            // selection is ignored.
            MessagingCenter.Subscribe<HorizontalViewModel, HorizontalItem>(this, "ItemSelected", (obj, item) =>
            {
                if (item.Title == "Scan")
                {
                    HomePage homePage = Application.Current.MainPage as HomePage;
                    if (homePage != null)
                    {
                        homePage.NavigateToPage(typeof(ScanPage), item.Title);
                    }
                }
            });
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The map is reloaded each time the page comes back into view, and the current
            // position is then passed to it below.
            MyWebView.Reload();

            // Update current position
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
            // This yields null when no fix arrives within 10 seconds, and the map then gets no
            // position; the same when location is denied or switched off.
            Location location = null;
            try
            {
                // Any exception thrown by the request is caught below and leaves location null, so
                // the page still shows, just without a position.
                location = await Geolocation.GetLocationAsync(request);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }

            if (location != null)
            {
                try
                {
                    SetWebLocation(MyWebView, location.Longitude, location.Latitude);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
            }
        }

        /// <summary>
        /// The argument order is longitude then latitude, and callers pass location.Longitude
        /// first. The script does nothing when the loaded page defines no window.MobileSupports.
        /// Otherwise it stores both coordinates and calls MyPositionChanged so the page can react.
        /// </summary>
        private static void SetWebLocation(WebView webViewControl, double longitude, double latitude)
        {
            StringBuilder jsScript = new StringBuilder();
            jsScript.AppendLine("if (window.MobileSupports != null) {");
            // The "0.########" format keeps up to eight decimals and drops trailing zeros, so 12.5
            // becomes "12.5", with a point whatever the chosen language.
            jsScript.AppendLine("window.MobileSupports.MyPosition.Latitude = " + latitude.ToString("0.########", CultureInfo.InvariantCulture) + ";");
            jsScript.AppendLine("window.MobileSupports.MyPosition.Longitude = " + longitude.ToString("0.########", CultureInfo.InvariantCulture) + ";");
            jsScript.AppendLine("window.MobileSupports.MyPositionChanged();");
            jsScript.AppendLine("}");
            webViewControl.Eval(jsScript.ToString());
        }

        /// <summary>
        /// Performs the same lookup as OnAppearing but without reloading the map or logging, so it
        /// can run repeatedly. A failed or empty fix simply skips the update.
        /// </summary>
        async System.Threading.Tasks.Task UpdateLocation()
        {
            // Update current position
            var request = new GeolocationRequest(GeolocationAccuracy.Medium, TimeSpan.FromSeconds(10));
            Location location = null;
            try
            {
                location = await Geolocation.GetLocationAsync(request);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }

            if (location != null)
            {
                SetWebLocation(MyWebView, location.Longitude, location.Latitude);
            }
        }

        private void Button_Clicked_1(object sender, EventArgs e)
        {
            MyWebView.Reload();
        }

        /// <summary>
        /// Addresses starting with "http", which covers https, load inside the web view. Any other
        /// scheme, such as mailto: or tel:, is cancelled here and handed to the operating system to
        /// open.
        /// </summary>
        private void MyWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("http") || e.Url.StartsWith("https"))
            {
                return;
            }
            e.Cancel = true;
            Device.OpenUri(new Uri(e.Url));
        }

        private void InitTimer()
        {
            // Calls TimerProc on a thread-pool thread, first immediately and then once every
            // periodTimeSpan.
            Timer timer = new Timer(TimerProc, null, startTimeSpan, periodTimeSpan);
        }

        private void TimerProc(object state)
        {
            // The location update touches the web view, so it is moved to the main thread, where
            // Xamarin.Forms controls must be used.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await UpdateLocation();
            });
        }

        async void ButtonConfig_Clicked(object sender, EventArgs e)
        {
            var page = new ConfigurePage();
            // Replacing the main page instead of pushing onto the stack discards the current page,
            // so there is no back navigation to the map.
            Application.Current.MainPage = page;
        }
    }
}
