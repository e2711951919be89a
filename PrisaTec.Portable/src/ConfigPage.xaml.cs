/*
 * Code-behind that only loads the page's XAML through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigPage : ContentPage
    {
        public ConfigPage()
        {
            InitializeComponent();
        }
    }
}
