/*
 * Looks up scanned barcodes on the server and shows the result in a web view. A ZXing scanner
 * opens as a modal the first time the page appears, and again whenever the Scan button is pressed.
 * Each result closes the scanner. A code that differs from the last one is escaped into the
 * server's symbol address, loaded, and shown in the scannedsymbol label. The scanButtonClicked
 * flag and currentScannedItem hold the state shared by these paths.
 */
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using PrisaTec.CommonLibrary;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanPage : ContentPage
    {
        /// <summary>
        /// This is set once the scanner has been opened, by OnAppearing or by the Scan button.
        /// After that, OnAppearing no longer opens the scanner automatically.
        /// </summary>
        private bool scanButtonClicked;
        /// <summary>
        /// Holds the text of the last loaded code. It starts empty, so any non-empty first scan
        /// loads.
        /// </summary>
        private string currentScannedItem = string.Empty;
        
        public ScanPage()
        {
            InitializeComponent();

            if (Constants.IsHttps)
            {
                MyWebView.Source = string.Format("{0}://{1}/{2}/api/symbol/{3}", "https",
                    ConfigurePage.serverName, ConfigurePage.webSite, "");
            }
            else
            {
                MyWebView.Source = string.Format("{0}://{1}/{2}/api/symbol/{3}", "http",
                    ConfigurePage.serverName, ConfigurePage.webSite, "");
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Returning here also stops the scanner from reopening when the page reappears as the
            // scanner modal closes.
            if (scanButtonClicked)
            {
                return;
            }

            // Avoids stacking a second scanner when one is already shown as a modal.
            foreach (Page modal in Navigation.ModalStack)
            {
                if (modal.GetType().Equals(typeof(ZXingScannerPage)))
                {
                    return;
                }
            }

            var scannerPage = new ZXingScannerPage();
            scanButtonClicked = true;

            await Navigation.PushModalAsync(scannerPage);

            // The result handler is attached only after the push has completed.
            scannerPage.OnScanResult += (result) =>
            {
                // One code is shown per scan: the camera stops reporting it while it stays in view.
                scannerPage.IsScanning = false;
                ScannerPage_OnScanResult(result);
            };
        }

        void ScannerPage_OnScanResult(ZXing.Result result)
        {
            // The scan result arrives off the main thread, so the navigation and view changes are
            // dispatched to it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Navigation.PopModalAsync();

                // Scanning the same code again only closes the scanner, and the page is not
                // reloaded.
                if (currentScannedItem.Equals(result.Text))
                {
                    return;
                }
                // The host here is read from secure storage under MainPage.ITSERVERNAME. The
                // constructor uses ConfigurePage.serverName instead.
                string ServerName = await SecureStorage.GetAsync(MainPage.ITSERVERNAME);
                // EscapeDataString keeps the code as a single path segment, so "A B/1" becomes
                // "A%20B%2F1".
                MyWebView.Source = string.Format("{0}://{1}/{2}/api/symbol/{3}", Constants.IsHttps ? "https" : "http",
                    ServerName, ConfigurePage.webSite, Uri.EscapeDataString(result.Text));
                MyWebView.Reload();
                currentScannedItem = result.Text;
                scannedsymbol.Text = currentScannedItem;

            });
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            scanButtonClicked = true;

            var scannerPage = new ZXingScannerPage();
            // The push is not awaited, so the result handler below is attached while the scanner
            // is still opening.
            Navigation.PushModalAsync(scannerPage);

            scannerPage.OnScanResult += (result) =>
            {
                scannerPage.IsScanning = false;
                ScannerPage_OnScanResult(result);
            };
        }
    }
}
