// Stand-in for Telerik UI for Xamarin (no registry here serves it): the theme that App.xaml merges.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>
    /// The theme's styles; the stand-in phone draws nothing, so it holds none.
    /// </summary>
    public class TelerikThemeStyles : ResourceDictionary
    {
    }
}
