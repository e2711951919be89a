using System;
using System.Collections.Generic;
using System.Linq;
using PrisaTec.CommonLibrary;
using PrisaTec.Portable.Service;
using PRISATEC.CommonLibrary.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PrisaTec.Portable
{
    /// <summary>
    /// HomePage's menu: the server's symbol tree with a search, and the app's pages.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePageMaster : ContentPage
    {
        /// <summary>
        /// The symbol that WebClientPage shows; the home symbol until one is picked.
        /// </summary>
        public static string symbol;
        public static List<string> screens;
        /// <summary>
        /// Set when the server has screens; WebClientPage then shows them as tabs.
        /// </summary>
        public static bool IsOMIApplication;

        private readonly List<SymbolRow> symbolRows = new List<SymbolRow>();

        /// <summary>
        /// Loads from the server here, so that HomePage and WebClientPage find the statics set.
        /// </summary>
        public HomePageMaster()
        {
            InitializeComponent();

            screens = NavigationService.GetScreens();
            IsOMIApplication = screens != null && screens.Count > 0;

            var homeSymbol = NavigationService.GetHomeSymbol(Constants.IsHttpsValue);
            if (string.IsNullOrEmpty(symbol) && homeSymbol != null && homeSymbol.Count > 0)
            {
                symbol = homeSymbol[0].text;
            }

            foreach (TreeNodeUtility node in NavigationService.GetTrees(Constants.IsHttpsValue) ?? new TreeNodeUtility[0])
            {
                AddRows(ToItem(node), 0);
            }
            treeSymbols.ItemsSource = symbolRows;

            ListView.ItemsSource = new List<HomePageMenuItem>
            {
                new HomePageMenuItem { Id = 0, Title = "Web Client", TargetType = typeof(WebClientPage) },
                new HomePageMenuItem { Id = 1, Title = "Map", TargetType = typeof(MapPage) },
                new HomePageMenuItem { Id = 2, Title = "Scan", TargetType = typeof(ScanPage) },
                new HomePageMenuItem { Id = 3, Title = "Help", TargetType = typeof(HelpPage) }
            };
        }

        private static Item ToItem(TreeNodeUtility node)
        {
            var item = new Item(node.text);
            foreach (TreeNodeUtility child in node.items ?? new TreeNodeUtility[0])
            {
                item.Children.Add(ToItem(child));
            }
            return item;
        }

        private void AddRows(Item item, uint level)
        {
            symbolRows.Add(new SymbolRow { Item = item, Level = level });
            foreach (Item child in item.Children)
            {
                AddRows(child, level + 1);
            }
        }

        private void SearchSymbol_TextChanged(object sender, TextChangedEventArgs e)
        {
            treeSymbols.ItemsSource = string.IsNullOrEmpty(e.NewTextValue)
                ? symbolRows
                : symbolRows.Where(row => row.Item.Name.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        private void TreeSymbols_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is SymbolRow row))
            {
                return;
            }
            symbol = row.Item.Name;
            treeSymbols.SelectedItem = null;
            (Parent as HomePage)?.NavigateToPage(typeof(WebClientPage), row.Item.Name);
        }

        /// <summary>
        /// A row of the symbol tree: the symbol and how deep it stands.
        /// </summary>
        public class SymbolRow
        {
            public Item Item { get; set; }

            public uint Level { get; set; }
        }
    }
}
