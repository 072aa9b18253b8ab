// Stand-in for Google Mobile Ads (Android.Gms.Ads): an AdView that loads a blank ad (offline, the
// load fails as it would without a network) and AndroidX.AppCompat's AppCompatActivity.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.Gms.Ads
{
    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context)
        {
        }

        public AdListener AdListener { get; set; }

        internal bool IsLoaded { get; private set; }

        /// <summary>
        /// This stub ignores the request and fetches nothing. On the main looper it reports a load,
        /// or a network failure when device.offline is set, whereas Google Mobile Ads requests a
        /// real ad.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (AppContext.GetData("device.offline") is bool offline && offline)
                {
                    ActivityThread.Print("AD failed to load");
                    AdListener?.OnAdFailedToLoad(new LoadAdError(2, "Network error."));
                    return;
                }
                IsLoaded = true;
                ActivityThread.Print("AD loaded");
                AdListener?.OnAdLoaded();
            });
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddKeyword(string keyword) => this;

            public AdRequest Build() => new AdRequest();
        }
    }

    public class LoadAdError
    {
        public LoadAdError(int code, string message)
        {
            Code = code;
            Message = message;
        }

        public int Code { get; }
        public string Message { get; }

        public override string ToString() => $"{{ \"Code\": {Code}, \"Message\": \"{Message}\" }}";
    }

    public abstract class AdListener
    {
        public virtual void OnAdClicked()
        {
        }

        public virtual void OnAdClosed()
        {
        }

        public virtual void OnAdFailedToLoad(LoadAdError error)
        {
        }

        public virtual void OnAdImpression()
        {
        }

        public virtual void OnAdLoaded()
        {
        }

        public virtual void OnAdOpened()
        {
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}
