// Stand-in for Telerik UI for Xamarin (no registry here serves it): the entry and button that the
// app's pages use, built on the Xamarin.Forms controls.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// An entry whose watermark text is its placeholder.
    /// </summary>
    public class RadEntry : Entry
    {
        public static readonly BindableProperty WatermarkTextProperty =
            BindableProperty.Create(nameof(WatermarkText), typeof(string), typeof(RadEntry), null,
                propertyChanged: (bindable, oldValue, newValue) => ((RadEntry)bindable).Placeholder = (string)newValue);

        public string WatermarkText
        {
            get { return (string)GetValue(WatermarkTextProperty); }
            set { SetValue(WatermarkTextProperty, value); }
        }
    }

    /// <summary>
    /// A button whose border radius is its corner radius.
    /// </summary>
    public class RadButton : Button
    {
        public static readonly BindableProperty BorderRadiusProperty =
            BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(RadButton), -1,
                propertyChanged: (bindable, oldValue, newValue) => ((RadButton)bindable).CornerRadius = (int)newValue);

        public int BorderRadius
        {
            get { return (int)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }
    }
}
