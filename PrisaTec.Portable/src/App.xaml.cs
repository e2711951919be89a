/*
 * Creates the application and makes ConfigurePage the first page shown; the start, sleep and
 * resume hooks do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            MainPage = new ConfigurePage();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
