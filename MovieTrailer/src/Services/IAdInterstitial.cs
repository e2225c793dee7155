/*
 * Platform interstitial ad contract: load it, check it's loaded, show it, and get load and close
 * events.
 */
using System;

namespace MovieTrailer.Services
{
    public interface IAdInterstitial
    {

        //Methods
        void ShowAd();

        void LoadAd();
        bool isloaded();

        //Events
        event EventHandler InterstitialLoaded;
        event EventHandler InterstitialClosed;
      
    }
}
