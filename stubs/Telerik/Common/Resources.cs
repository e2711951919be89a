// Stand-in for Telerik UI for Xamarin (no registry here serves it): the resource dictionaries that
// App.xaml uses.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Common
{
    /// <summary>
    /// The application's resource dictionary, which merges the themes.
    /// </summary>
    public class RadResourceDictionary : ResourceDictionary
    {
    }

    /// <summary>
    /// The blue theme's colours; the stand-in phone draws nothing, so it holds none.
    /// </summary>
    public class BlueResources : ResourceDictionary
    {
    }
}
