/*
 * Shows Android interstitial ads behind the shared IAdInterstitial interface, registered with
 * Xamarin.Forms' DependencyService so shared code can resolve it. The constructor hooks the
 * listener's events and requests the first ad. Each close or failed load requests another, keeping
 * an ad pending. Loads and closes reach shared code through two events raised with null sender and
 * args.
 */
using System;
using Android.Gms.Ads;
using MovieTrailer.Droid.CustomRenderers;
using MovieTrailer.Droid.Services;
using MovieTrailer.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(AdInterstitial_Droid))]
namespace MovieTrailer.Droid.Services
{
    public class AdInterstitial_Droid : IAdInterstitial
    {
        InterstitialAd interstitialAd;
        public event EventHandler InterstitialLoaded;
        public event EventHandler InterstitialClosed;
        public AdInterstitial_Droid()
        {
            interstitialAd = new InterstitialAd(Android.App.Application.Context)
            {
                AdListener = new adlistener()
            };
            // The events are declared on adlistener, so the listener is cast back to subscribe.
            var listener = (adlistener)interstitialAd.AdListener;
            listener.AdLoaded += Listener_AdLoaded;
            listener.AdFailedToLoad += Listener_AdFailedToLoad;
            listener.AdClosed += Listener_AdClosed;
            interstitialAd.AdUnitId = "YOUR_AD_UNIT_ID";
            Java.Lang.Thread.Sleep(100);
            LoadAd();
        }

        private void Listener_AdClosed()
        {
            // Requests the next ad before notifying, so a following ShowAd may find one ready.
            LoadAd();
            InterstitialClosed?.Invoke(null, null);
        }

        private void Listener_AdFailedToLoad(int error)
        {
            // Each failure requests again at once.
            LoadAd();
        }

        private void Listener_AdLoaded()
        {
            InterstitialLoaded?.Invoke(null, null);
        }

        private void LoadAd()
        {
            interstitialAd.LoadAd(new AdRequest.Builder().Build());
        }
        public void ShowAd()
        {
            // When nothing is loaded, no ad appears; a load is started and the caller must call
            // again later.
            if(interstitialAd.IsLoaded)
            {
                interstitialAd.Show();
            }
            else
            {
                LoadAd();
            }
        }

        /// <summary>
        /// Routes the interface's LoadAd to the private method of the same name.
        /// </summary>
        void IAdInterstitial.LoadAd()
        {
            LoadAd();
        }
        public bool isloaded()
        {
            return interstitialAd.IsLoaded;
        }
    }
}
