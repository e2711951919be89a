/*
 * Entry behavior that trims over-long input and strips disallowed characters each time the text
 * changes.
 */
using System.Text.RegularExpressions;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace PrisaTec.Portable
{
    public class EntryLengthValidatorBehavior : Behavior<RadEntry>
    {
        public int MaxLength { get; set; }

        /// <summary>
        /// The handler must be removed on detach, or the behavior keeps reacting to an entry it no
        /// longer belongs to.
        /// </summary>
        protected override void OnAttachedTo(RadEntry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnEntryTextChanged;
        }

        protected override void OnDetachingFrom(RadEntry bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.TextChanged -= OnEntryTextChanged;
        }

        private void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (RadEntry)sender;
            if (string.IsNullOrEmpty(entry.Text))
            {
                return;
            }

            // Drops only the last character per event: with MaxLength 5, typing "abcdef" becomes
            // "abcde". Setting Text raises TextChanged again, so the handler runs once more on the
            // shortened text.
            if (entry.Text.Length > MaxLength)
            {
                string text = entry.Text;
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }

            // The server rule is chosen by matching the watermark text exactly. It keeps letters,
            // digits, dot, colon and hyphen, so "host:80" passes and "host/x" becomes "hostx".
            if (entry.WatermarkText == "Server Name / IP Address")
            {
                if (!Regex.IsMatch(e.NewTextValue, "^[a-zA-Z0-9.:-]*$", RegexOptions.CultureInvariant))
                {
                    entry.Text = Regex.Replace(e.NewTextValue, "[^a-zA-Z0-9.:-]", string.Empty);
                }
            }
            else if (!Regex.IsMatch(e.NewTextValue, "^[\\a-zA-Z0-9_.-]*$", RegexOptions.CultureInvariant))
            {
                entry.Text = Regex.Replace(e.NewTextValue, "[^\\a-zA-Z0-9_.-]", string.Empty);
            }
        }
    }
}
