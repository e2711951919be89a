/*
 * A master-detail shell. Menu selections and NavigateToPage both create a new page from a Type by
 * reflection, set its title and wrap it in a NavigationPage as the Detail. They then close the
 * master pane and clear the menu selection. The pane opens at startup only when
 * HomePageMaster.symbol is empty and IsOMIApplication is false.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : MasterDetailPage
    {
        public HomePage()
        {
            InitializeComponent();
            MasterPage.ListView.ItemSelected += ListView_ItemSelected;
            if (string.IsNullOrEmpty(HomePageMaster.symbol) && !HomePageMaster.IsOMIApplication)
            {
                this.IsPresented = true;
            }
            this.MasterBehavior = MasterBehavior.SplitOnPortrait;
            this.IsPresentedChanged += HomePage_IsPresentedChanged;
        }

        private void HomePage_IsPresentedChanged(object sender, EventArgs e)
        {
            try
            {
                // This assumes the app's MainPage is a MasterDetailPage whose Detail is a
                // NavigationPage; otherwise a cast yields null and the exception is caught.
                var mainpage = Application.Current.MainPage as MasterDetailPage;
                var detailsnav = mainpage.Detail as NavigationPage;
                NavigationPage.SetHasNavigationBar(detailsnav.RootPage, true);
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as HomePageMenuItem;
            if (item == null)
                return;

            // TargetType must derive from Page and have a public parameterless constructor, or
            // this line throws.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            page.Title = item.Title;

            Detail = new NavigationPage(page);
            IsPresented = false;

            // Clearing the selection lets the same item fire again on a later tap; the resulting
            // null selection returns early above.
            MasterPage.ListView.SelectedItem = null;
        }
        public void NavigateToPage(Type PageType, string title)
        {
            var page = (Page)Activator.CreateInstance(PageType);
            page.Title = title;

            Detail = new NavigationPage(page)
            { BarBackgroundColor = Color.FromHex("#0f76c7"), BarTextColor = Color.White };
            IsPresented = false;

            MasterPage.ListView.SelectedItem = null;
        }
        public void HideMaster()
        {
            IsPresented = false;
        }
    }
}
