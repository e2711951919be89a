/*
 * WebView that adds Username and Password as bindable properties, so XAML can bind credentials
 * onto the view. Both are one-way, default to null, and nothing else in this class reads them.
 */
using Xamarin.Forms;

namespace PrisaTec.Portable
{
    public class AuthWebView : WebView
    {
        /// <summary>
        /// Registered under the name Username, so bindings and the property wrapper below address
        /// the same stored value.
        /// </summary>
        public static readonly BindableProperty UsernameProperty =
            BindableProperty.Create(nameof(Username), typeof(string), typeof(AuthWebView), null, BindingMode.OneWay);

        public static readonly BindableProperty PasswordProperty =
            BindableProperty.Create(nameof(Password), typeof(string), typeof(AuthWebView), null, BindingMode.OneWay);

        public string Username
        {
            get
            {
                return (string)GetValue(UsernameProperty);
            }
            set
            {
                SetValue(UsernameProperty, value);
            }
        }

        public string Password
        {
            get
            {
                return (string)GetValue(PasswordProperty);
            }
            set
            {
                SetValue(PasswordProperty, value);
            }
        }
    }
}
