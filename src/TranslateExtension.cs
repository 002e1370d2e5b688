/*
 * XAML markup extension that looks up Text as a key in the embedded AppResources resources, for
 * the culture reported by the platform's ILocalize service.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Rendator.Interfaces;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Rendator
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        readonly CultureInfo ci;
        const string ResourceId = "Rendator.Resources.AppResources";

        public TranslateExtension()
        {
            // The culture is fetched once per extension instance, at construction, through
            // DependencyService.
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return string.Empty;

            // A new ResourceManager is built on every ProvideValue call, from this type's own
            // assembly.
            var resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
    }
}
