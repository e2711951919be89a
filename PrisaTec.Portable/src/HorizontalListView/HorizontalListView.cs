/*
 * Supplies a base view model that raises property-change notifications, a plain item with Title,
 * Icon and Page strings, and a horizontally scrolling list control. The control rebuilds its whole
 * row of child views whenever ItemsSource, ItemTemplate or the source collection's contents
 * change. Each item becomes a view created from ItemTemplate, bound to the item, sized by the item
 * width and height requests, and given a tap handler that writes the item to SelectedItem.
 * SelectedItem binds two-way, so a tap flows back to whatever it is bound to.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace PrisaTec.Portable.HorizontalListView
{
    public class BaseViewModel: INotifyPropertyChanged
    {
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        bool isBusy;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }
        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs from the current one
        /// under the type's default equality comparer; otherwise it returns false and notifies
        /// nobody. onChanged runs after the store is updated and before the notification, so it
        /// already sees the new value. CallerMemberName fills propertyName with the calling
        /// member's name, so Title's setter notifies "Title".
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName]string propertyName = "")
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null delegate to invoke.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Raises no change notifications, so editing an item that is already shown does not update its
    /// view; the view changes only when the list rebuilds.
    /// </summary>
    public class HorizontalItem
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public string Page { get; set; }
    }

    /// <summary>
    /// One view per item from ItemTemplate, side by side in a horizontal scroll; a tap on one sets
    /// SelectedItem.
    /// </summary>
    public class HorizontalListView : ScrollView
    {
        /// <summary>
        /// Changing ItemsSource moves the collection-change subscription from the old value to the
        /// new one and then rebuilds every view.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(HorizontalListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).OnItemsSourceChanged(oldValue, newValue));

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(HorizontalListView), null, BindingMode.TwoWay);

        /// <summary>
        /// A new template rebuilds all views at once, but nothing appears until ItemsSource is also
        /// set.
        /// </summary>
        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(HorizontalListView), null,
                propertyChanged: (bindable, oldValue, newValue) => ((HorizontalListView)bindable).LoadItems());

        /// <summary>
        /// The default of -1 is copied to each item view's WidthRequest and HeightRequest. No
        /// change handler is registered for either property, so a new value reaches only views
        /// created at the next rebuild.
        /// </summary>
        public static readonly BindableProperty ItemWidthRequestProperty =
            BindableProperty.Create(nameof(ItemWidthRequest), typeof(double), typeof(HorizontalListView), -1d);

        public static readonly BindableProperty ItemHeightRequestProperty =
            BindableProperty.Create(nameof(ItemHeightRequest), typeof(double), typeof(HorizontalListView), -1d);

        /// <summary>
        /// The single horizontal stack that is the scroll view's content; LoadItems owns its
        /// children and clears them on every rebuild.
        /// </summary>
        readonly StackLayout itemsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

        public HorizontalListView()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = itemsLayout;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public double ItemWidthRequest
        {
            get { return (double)GetValue(ItemWidthRequestProperty); }
            set { SetValue(ItemWidthRequestProperty, value); }
        }

        public double ItemHeightRequest
        {
            get { return (double)GetValue(ItemHeightRequestProperty); }
            set { SetValue(ItemHeightRequestProperty, value); }
        }

        /// <summary>
        /// Unsubscribing from the old collection first keeps a replaced collection from triggering
        /// rebuilds of this list. A source that does not implement INotifyCollectionChanged, such
        /// as a plain List, is shown once and not tracked afterwards.
        /// </summary>
        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= ItemsSource_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += ItemsSource_CollectionChanged;
            }
            LoadItems();
        }

        /// <summary>
        /// Any change, from a single add to a reset, rebuilds every child view instead of applying
        /// the delta, so a 100-item source that gains one item creates 101 new views.
        /// </summary>
        void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Clearing comes before the null checks, so a null source or a null template leaves the
        /// list empty instead of showing stale views.
        /// </summary>
        void LoadItems()
        {
            itemsLayout.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }
            foreach (object item in ItemsSource)
            {
                // CreateContent must produce a View; a template whose root is anything else fails
                // this cast.
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                view.WidthRequest = ItemWidthRequest;
                view.HeightRequest = ItemHeightRequest;
                var tap = new TapGestureRecognizer();
                // Each lambda captures that iteration's own item, so every view selects its own
                // item. Tapping the item that is already selected stores an equal value, which
                // raises no change.
                tap.Tapped += (sender, e) => SelectedItem = item;
                view.GestureRecognizers.Add(tap);
                itemsLayout.Children.Add(view);
            }
        }
    }
}
