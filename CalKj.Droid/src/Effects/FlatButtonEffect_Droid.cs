/*
 * Android side of the FlatButtonEffect. When attached, it checks that the native control is an
 * Android Button and looks up the FlatButtonEffect instance on the Forms element. Any exception is
 * logged rather than allowed to escape.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Android.Widget;
using CalKj.Core;
using CalKj.Core.Effects;
using CalKj.Droid.Effects;
using Xamarin.Forms.Platform.Android;
using R = Android.Resource;

#pragma warning disable 618
[assembly:Xamarin.Forms.ExportEffect(typeof(FlatButtonEffect_Droid), nameof(FlatButtonEffect))]
namespace CalKj.Droid.Effects {
    public class FlatButtonEffect_Droid : PlatformEffect {
        protected override void OnAttached()
        {
            SetFlatStyle();
        }
        
        protected override void OnDetached()
        {

        }

        protected override void OnElementPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnElementPropertyChanged(args);
        }

        private void SetFlatStyle() {
            try {
                // Returns quietly when the effect sits on a control that is not an Android Button.
                if (!(Control is Button control))
                    return;

                // FirstOrDefault yields null when no FlatButtonEffect is present, and casting null
                // still succeeds.
                var effect = (FlatButtonEffect) Element.Effects.FirstOrDefault(e => e is FlatButtonEffect);
            } catch (Exception ex) {
                Logging.Log(ex, LogLevel.Error);
            }
        }
    }
}
