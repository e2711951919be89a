/*
 * Code-behind for a page whose web view is pointed at a fixed web address when the page is built.
 * GetSymbolURL returns an HTML page with one iframe for a symbol endpoint and a script that runs
 * when the frame loads. The script copies the iframe's attributes into an object and posts it to
 * the frame's window with target origin '*'.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using PrisaTec.CommonLibrary;
using PrisaTec.CommonLibrary.Utility;
using PRISATEC.CommonLibrary;
using Newtonsoft.Json;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        public WebPage()
        {
            InitializeComponent();

            MyWebView.Source = "http://webserver.example/InTouchWeb";
        }

        public string GetSymbolURL()
        {
            HtmlWebViewSource htmlSource = new HtmlWebViewSource();

            string symbolLink = "http://webserver.example/InTouchWeb/api/symbol/AnalogHiLo";

            string htmlContent;
            htmlContent = "<html>\r\n<body>\r\n";
            // The onload handler calls postMsg, which is defined in the script block below.
            htmlContent += "<iFrame src='" + symbolLink + "?crossOrigin=1' id='symbol' width='640px' height='480px' onload='postMsg()'></iFrame>\r\n";

            htmlContent += "</body>\r\n<script type='text/javascript'>\r\n";

            htmlContent += " function postMsg(){\r\n";
            htmlContent += "                var iframe = document.getElementById('symbol');\r\n";
            htmlContent += "                var obj = { };\r\n";
            // Each attribute becomes a property, so the posted object carries src, id 'symbol',
            // width '640px', height '480px' and onload 'postMsg()'.
            htmlContent += "                for (var i = 0; i < iframe.attributes.length; i++)\r\n";
            htmlContent += "                {\r\n";
            htmlContent += "                    obj[iframe.attributes[i].nodeName] = iframe.attributes[i].nodeValue;\r\n";
            htmlContent += "                }\r\n";
            htmlContent += "                var win = iframe.contentWindow;\r\n";
            htmlContent += "                win.postMessage(obj, '*');\r\n";
            htmlContent += "            };\r\n";

            htmlContent += "</script>\r\n";
            htmlContent += "</html>";


            htmlSource.Html = htmlContent;
            return htmlContent;
        }

    }


}
