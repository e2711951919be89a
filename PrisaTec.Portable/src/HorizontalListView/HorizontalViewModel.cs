/*
 * Holds one horizontal bar's items, the very collection the caller passes in, and its current
 * selection; other code learns of a pick through MessagingCenter, with this view model as sender.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace PrisaTec.Portable.HorizontalListView
{
    /// <summary>
    /// Binds a horizontal bar; a newly selected item is sent as the "ItemSelected" message.
    /// </summary>
    public class HorizontalViewModel : BaseViewModel
    {
        HorizontalItem selectedItem;

        public HorizontalViewModel(ObservableCollection<HorizontalItem> horizontalItems)
        {
            HorizontalItems = horizontalItems;
        }

        public ObservableCollection<HorizontalItem> HorizontalItems { get; }

        public HorizontalItem SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // Nothing is sent when SetProperty returns false or the value is null, so clearing
                // the selection stays silent.
                if (SetProperty(ref selectedItem, value) && value != null)
                {
                    MessagingCenter.Send(this, "ItemSelected", value);
                }
            }
        }
    }
}
