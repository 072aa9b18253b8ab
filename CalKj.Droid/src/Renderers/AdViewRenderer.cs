/*
 * Renders AdControlView as an AdMob AdView. When the control is first created, a user who has
 * bought Plus gets an empty AdView and no ad request is made. Everyone else gets an AdView
 * inflated from the advertView layout, with a listener attached, the keywords from
 * Constants.AdMobKeywords added, and an ad loaded. The Forms element stays input-transparent until
 * the listener reports a loaded ad, and becomes transparent again on failure. Exceptions are
 * logged instead of thrown.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Gms.Ads;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using CalKj.Core;
using CalKj.Core.Helpers;
using CalKj.Core.Models;
using CalKj.Core.Services.Contracts.Data;
using CalKj.Core.Views;
using CalKj.Droid.Renderers;
using FreshMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdControlView), typeof(AdViewRenderer))]
namespace CalKj.Droid.Renderers {
    public class AdViewRenderer : ViewRenderer<AdControlView, AdView> {
        private AdView _adView;

        public AdViewRenderer(Context context) : base(context) {}

        /// <summary>
        /// Because this is async void, an exception after the await cannot reach the caller, so it
        /// is caught and logged here. The Control null check means the native view is built only
        /// once per renderer.
        /// </summary>
        protected override async void OnElementChanged(ElementChangedEventArgs<AdControlView> e) {
            try {
                base.OnElementChanged(e);

                if (Control == null) {
                    await InitialiseControl();
                }
            } catch (Exception ex) {
                Logging.Log(ex, LogLevel.Error);
            }
        }
        
        private async Task InitialiseControl() {
            try {
                // A blank AdView still gives the renderer a native control, so the layout keeps
                // working without issuing any request. In this branch _adView stays null and no
                // listener is attached.
                if (Settings.HasPurchasedPlus) {
                    SetNativeControl(new AdView(Context));
                    return;
                }

                _adView = (AdView) LayoutInflater.From(Context).Inflate(Resource.Layout.advertView, null);
                // The listener is handed the Forms element so it can switch InputTransparent once
                // the load succeeds or fails.
                _adView.AdListener = new CustomAdListener(_adView, Element);

                var adBuilder = new AdRequest.Builder();

                var userProfile = await FreshIOC.Container.Resolve<IProfileRepository>().GetCurrentUserProfile();

                foreach (var keyword in Constants.AdMobKeywords) {
                    adBuilder.AddKeyword(keyword);
                }

                // Touches pass through the ad slot while nothing is shown; OnAdLoaded reverses
                // this.
                Element.InputTransparent = true;

                var adRequest = adBuilder.Build();

                // The request is issued before the view is handed to SetNativeControl, so the
                // listener callbacks may arrive at any later point.
                _adView.LoadAd(adRequest);

                SetNativeControl(_adView);
            } catch (Exception e) {
                Logging.Log(e, LogLevel.Error);
            }
        }

        /// <summary>
        /// Holds both the native AdView and the Forms element so it can change background colour
        /// and touch handling according to the load outcome.
        /// </summary>
        private class CustomAdListener : AdListener {
            private AdView _adListenerAdView;
            private AdControlView _adControlView;
            
            public CustomAdListener(AdView adView, AdControlView adControlView) {
                _adListenerAdView = adView;
                _adControlView = adControlView;
            }

            public override void OnAdClicked() {
                base.OnAdClicked();
                Logging.Log("OnAdClicked");
            }

            public override void OnAdClosed() {
                base.OnAdClosed();
                Logging.Log("OnAdClosed");
            }

            public override void OnAdLoaded() {
                try {
                    base.OnAdLoaded();
                    _adControlView.InputTransparent = false;
                    Logging.Log("OnAdLoaded");

                    // The ResourceDictionary indexer throws when PrimaryBlue is not defined; the
                    // catch below logs that case.
                    var color = (Xamarin.Forms.Color) Xamarin.Forms.Application.Current.Resources["PrimaryBlue"];

                    _adListenerAdView.SetBackgroundColor(color.ToAndroid());
                } catch (Exception e) {
                    Logging.Log(e, LogLevel.Error);
                }
            }

            public override void OnAdOpened() {
                base.OnAdOpened();
                Logging.Log("OnAdOpened");
            }

            public override void OnAdImpression() {
                base.OnAdImpression();
                Logging.Log("OnAdImpression");
            }

            public override void OnAdFailedToLoad(LoadAdError errorCode) {
                try {
                    base.OnAdFailedToLoad(errorCode);
                    
                    // A failed slot is cleared to transparent and made input-transparent again, so
                    // it neither shows colour nor blocks touches.
                    _adListenerAdView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    _adControlView.InputTransparent = true;
                    Logging.Log($"OnAdFailedToLoad ErrorCode: {errorCode.ToString()}");
                } catch (Exception e) {
                    Logging.Log(e, LogLevel.Error);
                }
               
            }
        }

    }
}
