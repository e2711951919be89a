/*
 * Shows web content from the configured server in a page: either one AuthWebView for the current
 * symbol, or a Telerik tab view with one tab per screen name. The constructor loads languages when
 * the multi-language option is on, builds the content and subscribes to "Ok_Clicked" and
 * "Cancel_Clicked" messages, which rebuild the symbol view. OnAppearing subscribes again to
 * horizontal-item selection, may drop a toolbar item and applies a stored full-screen flag. The
 * language button swaps the content for a picker. Its selection stores the locale and rebuilds the
 * web view, whose URL GenerateApiUrl derives from shared Constants values and the static uselan
 * flag.
 */
using System;
using System.Text;
using PrisaTec.CommonLibrary;
using PrisaTec.CommonLibrary.Utility;
using PrisaTec.Portable.Service;
using PrisaTec.Portable.HorizontalListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebClientPage : ContentPage
    {
        #region Variable Declaration       
        /// <summary>
        /// Built in the constructor from ConfigurePage.webHorizontalItems; HorizontalScrollBar sets
        /// it as its list view's binding context.
        /// </summary>
        HorizontalViewModel horizontalModel;      
        /// <summary>
        /// Count of languages GetLanguages received; stays 0 when GetLanguages is not run or
        /// throws. OnAppearing reads 0 as "no languages", and btnlanguage_Activated preselects only
        /// above 1.
        /// </summary>
        int LangCount;
        /// <summary>
        /// Static, so one value is shared by every instance; in the Is2020 branch of GenerateApiUrl
        /// it chooses the localeid query URL over the /api/symbol path.
        /// </summary>
        public static bool uselan = false;
        /// <summary>
        /// A static initializer runs once, so this Source keeps the server, site and symbol as they
        /// were when the class was first used; later changes to them do not update it.
        /// </summary>
        public static AuthWebView Primary = new AuthWebView
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Source =$"{(Constants.IsHttps ? "Https:" : "Http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/api/symbol/{HomePageMaster.symbol}"
        };
        public AuthWebView MyWebView;      
        /// <summary>
        /// One picker reused for every language change; GetLanguages fills it and the language
        /// button shows it as the page content.
        /// </summary>
        public Picker LanguagePicker = new Picker();
        #endregion

        #region Constructor and Events 
        public WebClientPage()
        {
            InitializeComponent();
            if (Constants.ShowMultiLanguageOption)
            {
                // GetLanguages has no await before its SecureStorage write, so LangCount and the
                // picker are set before the constructor continues unless the service call throws.
                GetLanguages();
            }

            if (Device.RuntimePlatform == "iOS")
            {
                this.ToolbarItem1.Icon = "Logout";
            }
            // Set before any content is built so GenerateApiUrl can pick the localeid form on the
            // first load.
            uselan = true;         
            horizontalModel = new HorizontalViewModel(ConfigurePage.webHorizontalItems);
            if (HomePageMaster.IsOMIApplication)
            {
                LoadTabViewControl();
            }
            else
            {
                LoadSymbolControl();
            }
            try
            {           
                // Both handlers close the picker and rebuild the symbol view, which also replaces
                // the picker as the page content.
                MessagingCenter.Subscribe<object>(this, "Ok_Clicked", (sender) => {
                    LanguagePicker.Unfocus();
                    LoadSymbolControl();

                });
                MessagingCenter.Subscribe<object>(this, "Cancel_Clicked", (sender) => {
                    LanguagePicker.Unfocus();
                    LoadSymbolControl();
                });
            }         
            catch (Exception ex)
            {
                // The exception is discarded and construction continues.
                ex.Message.ToString();
            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            uselan = true;

            // This runs on every appearance, so the subscription of the one before is removed
            // first. Only an item titled "Scan" does anything, and navigation happens only when
            // the main page is a HomePage.
            MessagingCenter.Unsubscribe<HorizontalViewModel, HorizontalItem>(this, "ItemSelected");
            // The lambda's HomePage pattern is null-safe: for any other main page the selection is
            // ignored.
            MessagingCenter.Subscribe<HorizontalViewModel, HorizontalItem>(this, "ItemSelected", (HorizontalViewModel obj, HorizontalItem item) => {
                if (item.Title == "Scan")
                {
                    if (Application.Current.MainPage is HomePage page)
                    {
                        page.NavigateToPage(typeof(ScanPage), item.Title);
                    };
                }
            });
            try
            {
                // When languages are not offered or none were loaded, the middle of three toolbar
                // items is removed; the count check keeps later appearances from removing another
                // item.
                if (!Constants.ShowMultiLanguageOption || LangCount == 0)
                {
                    if (this.ToolbarItems.Count == 3)
                    {
                        this.ToolbarItems.RemoveAt(1);
                    }
                }
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }


            bool isfull = false;
            // TryParse yields false when the key is missing (GetAsync returns null) or the stored
            // text is not a boolean, so full screen is off by default.
            bool.TryParse(await SecureStorage.GetAsync(MainPage.ISFULLSCREEN), out isfull);
            if (isfull)
            {
                // Requires the main page to be a MasterDetailPage; closing its pane and hiding the
                // bar give the same state as fullscreen_Activated.
                NavigationPage.SetHasNavigationBar(this, false);
                (Application.Current.MainPage as MasterDetailPage).IsPresented = false;


            }



        }
        /// <summary>
        /// When Logout button is clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ButtonConfig_Clicked(object sender, EventArgs e)
        {
            ConfigurePage configurePage = new ConfigurePage();

            // Replacing MainPage discards the current page hierarchy, including this page.
            Application.Current.MainPage = configurePage;
        }
        #endregion

        #region Methods        

        /// <summary>
        /// Load Tab View Control
        /// </summary>
        private void LoadTabViewControl()
        {
            // With screens ["A","B","C"], tab A shows the static Primary view while B and C each
            // get a new web view whose URL uses "B" or "C" as the symbol.
            Telerik.XamarinForms.Primitives.RadTabView tabView = new Telerik.XamarinForms.Primitives.RadTabView();

            tabView.Header.OverflowButtonTextColor =  Color.White;
            tabView.Header.BackgroundColor =  Color.FromHex("#0f76c7");
            int i = 0;

            foreach (string item in HomePageMaster.screens)
            {
                Grid grid;
                if (i == 0)
                {
                    grid = new Grid();
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                    // The zero-height second row matches the layout WebViewControl builds for the
                    // other tabs.
                    grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) });
                    grid.Children.Add(Primary, 0, 0);
                }
                else
                {
                    grid = WebViewControl(item, MyWebView);
                }
                i++;

                Telerik.XamarinForms.Primitives.TabViewItem itemTab = new Telerik.XamarinForms.Primitives.TabViewItem
                {
                    Header = new Telerik.XamarinForms.Primitives.TabViewHeaderItem
                    {
                        Text = item,
                        ControlTemplate = (ControlTemplate)this.Resources["HeaderControlTemplate"],

                    },
                    Content = grid

                };
                tabView.Items.Add(itemTab);
            }
            // Replaces whatever content the page had, including a shown language picker.
            this.Content = tabView;
        }
        /// <summary>
        /// Load symbol Control
        /// </summary>
        private void LoadSymbolControl()
        {
            // Each call builds a new web view, so the URL reflects the language and flags current
            // at that moment.
            Grid grid = WebViewControl(HomePageMaster.symbol, MyWebView);
            this.Content = grid;
        }

        /// <summary>
        /// Load Symbol control to display webview
        /// </summary>
        /// <param name="symbolName"></param>
        /// <param name="authWebView"></param>
        private Grid WebViewControl(string symbolName, AuthWebView authWebView)
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0) });
            // Assigning to the parameter leaves the caller's field unchanged; callers reach the
            // view only through the returned grid.
            authWebView = new AuthWebView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Source = GenerateApiUrl(symbolName)
            };
            grid.Children.Add(authWebView, 0, 0);
            return grid;
        }

        private string GenerateApiUrl(string symbolName)
        {
            string apiurl = "";
            if (!Constants.Is2020)
            {
                if (Constants.IsHttps2020)
                {
                    if (Constants.IsHttpsValue)
                    {
                        apiurl = $"https://{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                    }
                    else
                    {
                        // Inside the IsHttps2020 branch this ternary always yields "https:".
                        apiurl = $"{(Constants.IsHttps2020 ? "https:" : "http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                    }
                }
                else if (Constants.IsHttpsValue)
                {
                    apiurl = $"https://{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                }
                else
                {
                    apiurl = $"{(Constants.IsHttps ? "https:" : "http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                }
            }
            else
            {
                if (Constants.IsHttpsValue)
                {
                    if (uselan && Constants.ShowMultiLanguageOption)
                    {
                        apiurl = $"{(Constants.IsHttpsValue ? "https:" : "http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                    }
                    else
                    {
                        apiurl = $"https://{ConfigurePage.serverName}/{ConfigurePage.webSite}/api/symbol/{symbolName}";
                    }
                }
                else
                {
                    if (uselan && Constants.ShowMultiLanguageOption)
                    {
                        apiurl = $"{(Constants.IsHttpsValue ? "https:" : "http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/?localeid={Constants.UserConfiguredLangLcid}&iframe=true&symbol={symbolName}";
                    }
                    else
                    {
                        apiurl = $"{(Constants.IsHttps ? "https:" : "http:")}//{ConfigurePage.serverName}/{ConfigurePage.webSite}/api/symbol/{symbolName}";
                    }
                }


            }
            return apiurl;
        }

        /// <summary>
        /// Build Horizontal Scrollbar
        /// </summary>
        /// <returns>Horizontal Listview Load</returns>
        private HorizontalListView.HorizontalListView HorizontalScrollBar()
        {
            // Each item renders as a 48x48 image whose source is bound to the item's Icon
            // property.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {
                Image image = new Image() { WidthRequest = 48, HeightRequest = 48, Margin = new Thickness(5, 10, 0, 0) };
                image.SetBinding(Image.SourceProperty, "Icon");
                return image;
            });
            var horizontalListView = new HorizontalListView.HorizontalListView
            {
                ItemWidthRequest = 48,
                ItemHeightRequest = 48,
                BackgroundColor = Color.FromHex("#0f76c7"),
                ItemTemplate = dataTemplate,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            // Both bindings resolve against horizontalModel, which is set as the binding context
            // below.
            horizontalListView.SetBinding(HorizontalListView.HorizontalListView.ItemsSourceProperty, "HorizontalItems");
            horizontalListView.SetBinding(HorizontalListView.HorizontalListView.SelectedItemProperty, "SelectedItem");


            horizontalListView.BindingContext = horizontalModel;
            return horizontalListView;
        }
        /// <summary>
        /// Evaluates the script call Alert(); in the given web view; the script text ends with a
        /// line break from AppendLine.
        /// </summary>
        public static void LoadNavNode(WebView webViewControl, string NavigationNode)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Alert();");
            webViewControl.Eval(sb.ToString());
        }

        #region Languages
        /// <summary>
        /// Get Languages from API
        /// </summary>
        private async void GetLanguages()
        {
            try
            {
                // Constants is shared, so the changes below affect OnAppearing and GenerateApiUrl
                // everywhere.
                var languagesUtility = NavigationService.GetLanguages(Constants.IsHttpsValue);
                LangCount = languagesUtility.Count;

                // An empty or single-entry list turns the multi-language option off for the rest
                // of the run.
                if (languagesUtility.Count <= 1)
                {
                    Constants.ShowMultiLanguageOption = false;
                }
                // With exactly one language its id becomes the LCID, both in memory and in secure
                // storage; an empty list leaves the LCID unchanged.
                if (languagesUtility.Count == 1)
                {
                    Constants.UserConfiguredLangLcid = languagesUtility[0].id.ToString();
                    await SecureStorage.SetAsync(MainPage.LCID, Constants.UserConfiguredLangLcid);
                }
                LanguagePicker.ItemsSource = languagesUtility;
                // The picker shows each entry's "value" property, which btnlanguage_Activated
                // compares against UserConfiguredLanguage.
                LanguagePicker.ItemDisplayBinding = new Binding("value");
                LanguagePicker.IsEnabled = true;
                
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
        }
        /// <summary>
        /// Language button click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnlanguage_Activated(object sender, EventArgs e)
        {
            // The picker replaces the web content until a selection or the Ok/Cancel messages
            // rebuild the symbol view.
            this.Content = LanguagePicker;
            LanguagePicker.Focus();
            try
            {              
                if (LangCount > 1)
                {
                    Utils.getUserLanguageSettings();
                    // Reloads the saved language first, then selects the entry whose display text
                    // matches it; if several match, the last one wins.
                    for (int i = 0; i < LanguagePicker.Items.Count; i++)
                    {
                        if (LanguagePicker.Items[i].ToString() == Constants.UserConfiguredLanguage)
                        {
                            LanguagePicker.SelectedIndex = i;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ex.Message.ToString();
            }
            // Removing before adding keeps exactly one handler attached however often the button
            // is pressed.
            LanguagePicker.SelectedIndexChanged -= LanguagePicker_SelectedIndexChanged;
            LanguagePicker.SelectedIndexChanged += LanguagePicker_SelectedIndexChanged;           
        }
        /// <summary>
        /// Language Picker Selected Index Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private async void LanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Expects items of type LanguagesUtility, as set in GetLanguages.
            var picker = sender as Picker;
            var langUtility = picker.SelectedItem as LanguagesUtility;
            Constants.UserConfiguredLanguage = langUtility.value.ToString();

            Constants.UserConfiguredLangLcid = langUtility.id.ToString();

            uselan = true;
            // Saved under the same keys GetLanguages uses, so the choice persists across launches.
            await SecureStorage.SetAsync(MainPage.LCID, Constants.UserConfiguredLangLcid);
            await SecureStorage.SetAsync(MainPage.USER_CONFIGURED_LANGUAGE, Constants.UserConfiguredLanguage);
            Utils.SetCulture(Constants.UserConfiguredLanguage);
            // Runs after the LCID is updated so the rebuilt URL carries the new localeid; it shows
            // the single symbol view even when the page started as a tab view.
            LoadSymbolControl();
        }
        #endregion
        /// <summary>
        /// Fullscreen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fullscreen_Activated(object sender, EventArgs e)
        {

            // Does not store the ISFULLSCREEN flag that OnAppearing reads, so this state lasts
            // only until it is reversed on this page.
            NavigationPage.SetHasNavigationBar(this, false);
            (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
        }
        protected override bool OnBackButtonPressed()
        {
            // Undoes full screen by showing the bar and opening the master pane.
            NavigationPage.SetHasNavigationBar(this, true);
            (Application.Current.MainPage as MasterDetailPage).IsPresented = true;
            // Returning true consumes the back press, so the platform does not navigate back.
            return true;
        }

        #endregion






    }
}
