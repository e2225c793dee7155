/*
 * Tracks how many times the app has been launched and uses that count to decide when to show a
 * full-screen interstitial ad. The constructor sets up the navigation root, asks the platform ad
 * service to load an ad and increments the persisted "Start" counter. OnStart subscribes to the ad
 * service's InterstitialLoaded event, and OnSleep unsubscribes. When an ad finishes loading,
 * ShowInterstitialIF shows it only on qualifying launches. OnResume shows an ad without checking
 * the counter.
 */
using MovieTrailer.Services;
using MovieTrailer.View;
using System;
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace MovieTrailer
{
    //sozdayim ekz` appy
    public partial class App : Application
    {
        /// <summary>
        /// Limits the load-triggered ad to one showing per App instance; it is cleared the first
        /// time ShowInterstitialIF shows an ad.
        /// </summary>
        bool start = true;
        public App()
        {
            InitializeComponent();


            MainPage = new NavigationPage(new WatchListPage());

            UserDialogs.Instance.ShowLoading("Loading...Please wait");
            DependencyService.Get<IAdInterstitial>(DependencyFetchTarget.GlobalInstance).LoadAd();
            // ShowInterstitialIF parses the "Start" key without checking that it exists, so this
            // call must create or increment it first.
            AddStartsForInterstitial();



        }

        private void App_InterstitialLoaded(object sender, EventArgs e)
        {
            ShowInterstitialIF();
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {

        }


        protected override void OnStart()
        {
            // Fetches the same global service instance used in the constructor and OnSleep, so the
            // handler is removed from the object it was added to.
            DependencyService.Get<IAdInterstitial>(DependencyFetchTarget.GlobalInstance).InterstitialLoaded+=App_InterstitialLoaded;



        }

        protected override void OnSleep()
        {
            DependencyService.Get<IAdInterstitial>(DependencyFetchTarget.GlobalInstance).InterstitialLoaded -= App_InterstitialLoaded;
        }

        //Bazadan qaaytarda ishleydi,zaruriy 
        protected override void OnResume()
        {
            ShowInterstitial();
        }


        public static void ShowInterstitial()
        {
            // Any exception from the platform ad service is swallowed, so a failed show never
            // reaches OnResume or ShowInterstitialIF.
            try
            {
                DependencyService.Get<IAdInterstitial>(DependencyFetchTarget.GlobalInstance).ShowAd();
            }
            catch (Exception)
            {

            }
        }

        public void AddStartsForInterstitial()
        {
            if (!Application.Current.Properties.ContainsKey("Start"))
            {

                Application.Current.Properties["Start"] = 0;

            }
            else
            {

                // The value is parsed from its string form before incrementing, so the counter
                // runs 0, 1, 2 and so on across launches.
                Application.Current.Properties["Start"] = int.Parse(Application.Current.Properties["Start"].ToString()) + 1;
            }

            Application.Current.SavePropertiesAsync();
        }


        public void ShowInterstitialIF()
        {
            int starts = int.Parse(Application.Current.Properties["Start"].ToString());
            // The counter is 0 on the first launch, so an ad shows on the 6th and 11th launches
            // (counter 5 and 10), and at most once per instance.
            if (starts != 0 && starts % 5 == 0 && start)
            {
                start = false;
                ShowInterstitial();
            }

        }




    }
}
