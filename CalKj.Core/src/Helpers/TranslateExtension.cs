/*
 * XAML markup extension with the same lookup as CalKj.Core.Extensions.TranslateExtension, but
 * reading resources under the CalKj.Resources.AppText base name; a null Text gives an empty string
 * and an unknown key gives the key itself.
 */
using Plugin.Multilingual;
using System;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CalKj.Core.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "CalKj.Resources.AppText";

        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(()=> new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null) return "";

            // Culture comes from the Multilingual plugin rather than the thread's current UI
            // culture.
            var ci = CrossMultilingual.Current.CurrentCultureInfo;
            var translation = resmgr.Value.GetString(Text, ci);
            if (translation == null)
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER

            return translation;
        }
    }
}
