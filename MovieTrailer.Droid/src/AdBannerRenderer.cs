/*
 * Shows the shared AdBanner view on Android as a Google Mobile Ads AdView. On the first element
 * change it builds one AdView sized from the element's Size, starts loading an ad, and hands the
 * view to Xamarin.Forms as the native control.
 */
using Android.Content;
using Android.Gms.Ads;
using MovieTrailer.CustomRenderers;
using MovieTrailer.Droid.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(AdBanner), typeof(AdBannerRenderer))]
namespace MovieTrailer.Droid.CustomRenderers
{
    public class AdBannerRenderer : ViewRenderer<AdBanner, AdView>
    {
        // In the order of AdBanner.Sizes, so a size's position picks its AdSize.
        static readonly AdSize[] sizes = { AdSize.Banner, AdSize.LargeBanner, AdSize.MediumRectangle, AdSize.FullBanner, AdSize.Leaderboard, AdSize.SmartBanner };

        public AdBannerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<AdBanner> e)
        {
            base.OnElementChanged(e);
            // Control is null only until the first view is set, so a later element neither
            // rebuilds the view nor reloads an ad, and a detach (null NewElement) does nothing.
            if (Control == null && e.NewElement != null)
            {
                // Size's integer value indexes the table, so 2 gives MediumRectangle and a value
                // outside 0 to 5 throws IndexOutOfRangeException.
                var adView = new AdView(Context)
                {
                    AdSize = sizes[(int)e.NewElement.Size],
                    AdUnitId = "YOUR_AD_UNIT_ID"
                };
                adView.LoadAd(new AdRequest.Builder().Build());
                SetNativeControl(adView);
            }
        }
    }
}
