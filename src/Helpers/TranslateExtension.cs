/*
 * A XAML markup extension that looks up its Text as a key in the assembly's embedded resources. It
 * uses the culture reported by the multilingual plugin, so the result follows whatever culture is
 * current when the XAML is loaded.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace calvitix.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        //Add to xaml: xmlns:helpers="clr-namespace:calvitix.Helpers" 
        //and <Label Text="{helpers:Translate ItemOrderRow_PreOrdinati}"
        const string ResourceId = "calvitix.Properties.Resources";

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // An unset key yields an empty string and skips the resource lookup.
            if (Text == null)
            {
                return "";
            }

            CultureInfo ci = CrossMultilingual.Current.CurrentCultureInfo;

            string translation = resmgr.Value.GetString(Text, ci);

            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }

        /// <summary>
        /// The ResourceManager is built once, on first use, and shared by every instance. It reads
        /// the resources whose base name is ResourceId from the assembly that holds this class.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() =>
            new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));
    }
}
