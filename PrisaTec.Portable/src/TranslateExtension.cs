/*
 * Markup extension that looks up Text as a key in the assembly's embedded AppResources for
 * CultureInfo.CurrentCulture. It returns null when Text is null, and ResourceManager also returns
 * null for a missing key.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PrisaTec.Portable
{
    [ContentProperty(nameof(Text))]
    internal class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "PrisaTec.Portable.AppResources";
        public string Text { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return null;

            ResourceManager resourceMan = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);

            return resourceMan.GetString(Text, CultureInfo.CurrentCulture);
        }
    }
}
