using System;
using System.Globalization;
using Xamarin.Forms;

namespace PrisaTec.Portable
{
    /// <summary>
    /// Turns a nesting level into an indented margin, 20 units per level, with 5 above and below.
    /// </summary>
    public class LevelToMarginConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            // The value must be a boxed uint, or the unboxing cast throws. Level 2 gives
            // Thickness(40, 5, 0, 5).
            return new Thickness((uint)value * 20u, 5, 0, 5);
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
