using Xamarin.Forms;

namespace MovieTrailer.CustomRenderers
{
    //Custom view that represents AdMobBanner
    public class AdBanner : Xamarin.Forms.View
    {
        //Create sizes based on https://developers.google.com/admob/android/banner#banner_sizes 
        public enum Sizes
        {
            Standardbanner,
            LargeBanner,
            MediumRectangle,
            FullBanner,
            Leaderboard,
            /// <summary>
            /// Listed last; code that maps sizes by position depends on this order.
            /// </summary>
            SmartBannerPortrait
        }

        //Getters and Setters
        public Sizes Size { get; set; }


        //Constructor
        public AdBanner()
        {
            // Transparent so the area around the native ad shows the page behind it.
            BackgroundColor = Color.Transparent;
           
        }
    }
}
