// Stand-in for ZXing.Net.Mobile.Forms (no registry here serves it): the scanner page. The phone has
// no camera here; the phone stand-in hands it the scanned codes through RaiseScanResult.
using Xamarin.Forms;
using ZXing;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A page that shows the camera and reports each code it reads.
    /// </summary>
    public class ZXingScannerPage : ContentPage
    {
        public delegate void ScanResultDelegate(Result result);

        public event ScanResultDelegate OnScanResult;

        /// <summary>
        /// The camera's part: a code read from the picture.
        /// </summary>
        public void RaiseScanResult(Result result)
        {
            OnScanResult?.Invoke(result);
        }
    }
}
