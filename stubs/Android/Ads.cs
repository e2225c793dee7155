// Stand-in for Xamarin.GooglePlayServices.Ads (not served; no ad server here). It answers later than
// the call, as an ad server does, on another thread through the phone's main thread: a load always
// succeeds a moment later, and a shown ad is dismissed by the user a moment later.
using System;
using Android.Content;

namespace Android.Gms.Ads
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdListener
    {
        public virtual void OnAdLoaded() { }
        public virtual void OnAdFailedToLoad(int errorCode) { }
        public virtual void OnAdClosed() { }
    }

    public class InterstitialAd
    {
        public InterstitialAd(Context context) { }

        public AdListener AdListener { get; set; }
        public string AdUnitId { get; set; }
        public bool IsLoaded { get; private set; }

        public void LoadAd(AdRequest request) => Phone.Later(() =>
        {
            IsLoaded = true;
            AdListener?.OnAdLoaded();
        });

        public void Show()
        {
            Console.WriteLine("interstitial ad shown");
            Phone.Later(() =>
            {
                IsLoaded = false;
                Console.WriteLine("interstitial ad dismissed");
                AdListener?.OnAdClosed();
            });
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("BANNER", 320, 50);
        public static readonly AdSize LargeBanner = new AdSize("LARGE_BANNER", 320, 100);
        public static readonly AdSize MediumRectangle = new AdSize("MEDIUM_RECTANGLE", 300, 250);
        public static readonly AdSize FullBanner = new AdSize("FULL_BANNER", 468, 60);
        public static readonly AdSize Leaderboard = new AdSize("LEADERBOARD", 728, 90);
        public static readonly AdSize SmartBanner = new AdSize("SMART_BANNER", -1, -2);

        readonly string size;

        AdSize(string name, int width, int height) => size = name + " " + width + "x" + height;

        public override string ToString() => size;
    }

    /// <summary>The screen shows it as its size and whether its banner has loaded.</summary>
    public class AdView
    {
        bool loaded;

        public AdView(Context context) { }

        public AdSize AdSize { get; set; }
        public string AdUnitId { get; set; }

        public void LoadAd(AdRequest request) => Phone.Later(() => loaded = true);

        public override string ToString() => "banner ad " + AdSize + (loaded ? "" : " (loading)");
    }
}
