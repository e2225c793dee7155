/*
 * Each override calls its base first, then raises its event; the null-conditional invoke makes a
 * callback with no subscriber do nothing, and AdFailedToLoad passes the SDK's error code through
 * unchanged.
 */
using System;
using Android.Gms.Ads;

namespace MovieTrailer.Droid.CustomRenderers
{
    /// <summary>
    /// Passes the ad's callbacks on as events.
    /// </summary>
    public class adlistener : AdListener
    {
        public event Action AdLoaded;
        public event Action<int> AdFailedToLoad;
        public event Action AdClosed;

        public override void OnAdLoaded()
        {
            base.OnAdLoaded();
            AdLoaded?.Invoke();
        }

        public override void OnAdFailedToLoad(int errorCode)
        {
            base.OnAdFailedToLoad(errorCode);
            AdFailedToLoad?.Invoke(errorCode);
        }

        public override void OnAdClosed()
        {
            base.OnAdClosed();
            AdClosed?.Invoke();
        }
    }
}
