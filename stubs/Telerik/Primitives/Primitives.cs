// Stand-in for Telerik UI for Xamarin (no registry here serves it): the check box, busy indicator,
// border, side drawer and tab view that the app's pages use, built on Xamarin.Forms views.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.Primitives.CheckBox;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>
    /// A check box whose state may also be unknown (null).
    /// </summary>
    public class RadCheckBox : View
    {
        /// <summary>
        /// Nothing here toggles it on a tap, unlike Telerik's check box; only code or a binding
        /// changes it.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool?), typeof(RadCheckBox), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((RadCheckBox)bindable).IsCheckedChanged?.Invoke(bindable, new IsCheckedChangedEventArgs()));

        public static readonly BindableProperty CheckedColorProperty =
            BindableProperty.Create(nameof(CheckedColor), typeof(Color), typeof(RadCheckBox), Color.Default);

        public event EventHandler<IsCheckedChangedEventArgs> IsCheckedChanged;

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public Color CheckedColor
        {
            get { return (Color)GetValue(CheckedColorProperty); }
            set { SetValue(CheckedColorProperty, value); }
        }
    }

    public enum AnimationType
    {
        /// <summary>
        /// Only one value, where Telerik's enum has several animations.
        /// </summary>
        Animation4
    }

    /// <summary>
    /// Shows that work is going on while IsBusy is set; the animation settings are kept only.
    /// </summary>
    public class RadBusyIndicator : ContentView
    {
        /// <summary>
        /// IsBusy changes nothing that is shown: the content stays and no animation appears, unlike
        /// Telerik's indicator.
        /// </summary>
        public static readonly BindableProperty IsBusyProperty =
            BindableProperty.Create(nameof(IsBusy), typeof(bool), typeof(RadBusyIndicator), false);

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public AnimationType AnimationType { get; set; }

        public Color AnimationContentColor { get; set; }

        public double AnimationContentHeightRequest { get; set; }

        public double AnimationContentWidthRequest { get; set; }
    }

    public class RadBorder : ContentView
    {
        /// <summary>
        /// A plain property, not bindable as Telerik's is, and nothing is drawn with it.
        /// </summary>
        public Color BorderColor { get; set; }
    }

    /// <summary>
    /// Holds a main content and a drawer; the stand-in shows both, one above the other.
    /// </summary>
    public class RadSideDrawer : ContentView
    {
        private View mainContent;
        private View drawerContent;

        public View MainContent
        {
            get { return mainContent; }
            set { mainContent = value; Show(); }
        }

        public View DrawerContent
        {
            get { return drawerContent; }
            set { drawerContent = value; Show(); }
        }

        private void Show()
        {
            var layout = new StackLayout();
            foreach (View view in new[] { mainContent, drawerContent }.Where(v => v != null))
            {
                layout.Children.Add(view);
            }
            Content = layout;
        }
    }

    /// <summary>
    /// A row of tab headers above the selected tab's content; a tap on a header selects its tab.
    /// </summary>
    public class RadTabView : ContentView
    {
        private readonly ContentView selectedContent = new ContentView();

        public RadTabView()
        {
            Items.CollectionChanged += Items_CollectionChanged;
            Content = new StackLayout { Children = { Header, selectedContent } };
        }

        public TabViewHeader Header { get; } = new TabViewHeader();

        public ObservableCollection<TabViewItem> Items { get; } = new ObservableCollection<TabViewItem>();

        public TabViewItem SelectedItem { get; private set; }

        public void Select(TabViewItem item)
        {
            SelectedItem = item;
            foreach (TabViewItem tab in Items)
            {
                tab.Header.IsSelected = tab == item;
            }
            selectedContent.Content = item?.Content;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Header.Children.Clear();
            foreach (TabViewItem item in Items)
            {
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, args) => Select(item);
                item.Header.GestureRecognizers.Clear();
                item.Header.GestureRecognizers.Add(tap);
                Header.Children.Add(item.Header);
            }
            Select(Items.Contains(SelectedItem) ? SelectedItem : Items.FirstOrDefault());
        }
    }

    public class TabViewHeader : StackLayout
    {
        public TabViewHeader()
        {
            Orientation = StackOrientation.Horizontal;
        }

        public Color OverflowButtonTextColor { get; set; }
    }

    public class TabViewItem
    {
        public TabViewHeaderItem Header { get; set; }

        public View Content { get; set; }
    }

    /// <summary>
    /// A tab's header, drawn by its ControlTemplate from Text and IsSelected.
    /// </summary>
    public class TabViewHeaderItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewHeaderItem), null);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewHeaderItem), false);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }
}

namespace Telerik.XamarinForms.Primitives.CheckBox
{
    /// <summary>
    /// Carries no values, where Telerik's gives the old and new state.
    /// </summary>
    public class IsCheckedChangedEventArgs : EventArgs
    {
    }
}
