/*
 * A content page whose constructor only loads the layout compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageDetail : ContentPage
    {
        public HomePageDetail()
        {
            InitializeComponent();
        }
    }
}
