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
        /// While set, each frame the camera reads a code from is reported.
        /// </summary>
        public bool IsScanning { get; set; } = true;

        /// <summary>
        /// The camera's part: a code read from the picture, reported once for each of the frames
        /// it stays in view for.
        /// </summary>
        public void RaiseScanResult(Result result, int frames)
        {
            for (int frame = 0; frame < frames && IsScanning; frame++)
            {
                OnScanResult?.Invoke(result);
            }
        }
    }
}
