/*
 * Help screen where pressing OK builds a tel: URI from the phone-number entry's text and hands it
 * to the platform to open.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            InitializeComponent();
        }
        void BtnOK_Clicked(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(string.Format("tel:{0}", entryPhoneNumber.Text)));

        }
      
    }
}
