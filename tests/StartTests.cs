/*
 * Covers what happens at start. The user id is created, then restored from the app properties or
 * the Data file in Downloads. The tests also cover how often the interstitial ad shows, the
 * MinAppVersion check, Exit through the ad, and banner sizes. Within one test, the database file
 * and the folders persist across launches. Setting FirebaseHelper.UserId back to "0" before a
 * launch makes it look like a new process.
 */
using System.IO;
using System.Text.RegularExpressions;
using Android;
using MovieTrailer.CustomRenderers;
using MovieTrailer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace MovieTrailer.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void TheFirstStartCreatesTheUserAndLaterStartsRestoreIt()
        {
            // On the first start, the new id begins with "0_" while TotalUsers reads "0". The id
            // is also written to the Data file, and Start is counted once.
            Launch();
            var id = FirebaseHelper.UserId;
            Assert.StartsWith("0_", id);
            Assert.Equal(id, File.ReadAllText(Downloads + "Data"));
            Assert.Equal("0", Database.Child("TotalUsers").OnceSingleAsync<FirebaseHelper.Node>().Result.Key);
            Assert.Equal("1", Count("Start"));
            Phone.Background();

            // With the statics reset, the id comes back from
            // Application.Current.Properties["UserID"], and its counters continue at 2.
            FirebaseHelper.UserId = "0";
            Launch();
            Assert.Equal(id, Application.Current.Properties["UserID"]);
            Assert.Equal(id, FirebaseHelper.UserId);
            Assert.Equal("2", Count("Start"));
            Phone.Background();

            // Without the app's own data the id comes back from the Data file.
            Directory.Delete("/storage/emulated/0/Android/data/movietrailer.droid", true);
            FirebaseHelper.UserId = "0";
            Launch();
            Assert.Equal(id, FirebaseHelper.UserId);
            // A Start count of 3 shows that the restored id keeps the same counter node.
            Assert.Equal("3", Count("Start"));
            Phone.Background();

            // Where the Data file can't be written, the app's own properties keep the new id.
            Directory.Delete(Downloads, true);
            Directory.CreateDirectory(Downloads + "Data");
            FirebaseHelper.UserId = "0";
            Launch();
            id = FirebaseHelper.UserId;
            // With neither source available, a second user is created with the prefix "1_", and
            // the failed write counts error 10 once under that id.
            Assert.StartsWith("1_", id);
            Assert.StartsWith("1 § 10_§_ ", Count("zError10"));
            Phone.Background();
            FirebaseHelper.UserId = "0";
            Launch();
            Assert.Equal(id, FirebaseHelper.UserId);
            // A count of 2 under the new id: its first start plus this one.
            Assert.Equal("2", Count("Start"));
        }

        [Fact]
        public void AnInterstitialShowsOnTheFifthStartAndOnResume()
        {
            // Six launches, start 0 to 5. The ad shows only on the launch where start is 5, then
            // once more on the foreground after it.
            for (var start = 0; start <= 5; start++)
            {
                Launch();
                Assert.Equal(start == 5 ? 1 : 0, Shown());
                Phone.Background();
            }
            Phone.Foreground();
            Assert.Equal(2, Shown());
        }

        /// <summary>
        /// This counts every matching line printed so far in the test, so the totals are
        /// cumulative.
        /// </summary>
        int Shown() => Regex.Matches(Output, "interstitial ad shown").Count;

        [Fact]
        public void AMinimumVersionAboveFiveClosesTheApp()
        {
            // Key 5 keeps the app open and key 6 closes it with the update alert, so the cut-off
            // lies between them.
            Database.Child("MinAppVersion").PutAsync(new FirebaseHelper.AppversionNode { Key = "5" }).Wait();
            Launch();
            Assert.False(Phone.Closed);
            Phone.Background();

            Database.Child("MinAppVersion").PutAsync(new FirebaseHelper.AppversionNode { Key = "6" }).Wait();
            Launch();
            Assert.True(Phone.Closed);
            Assert.Contains("alert: Kindly update the app", Output);
        }

        [Fact]
        public void ExitClosesTheAppOnceTheLoadedAdIsDismissed()
        {
            Launch();
            Phone.Tap("Exit");
            Assert.True(Phone.Closed);
            var output = Output;
            // The order of the lines is checked: dismissed comes after shown and before activity
            // finished. So the app closes only once the ad is dismissed.
            Assert.InRange(output.IndexOf("interstitial ad dismissed"), output.IndexOf("interstitial ad shown") + 1, output.IndexOf("activity finished") - 1);
        }

        [Fact]
        public void TheBannerHasTheAdSizeAtItsPosition()
        {
            Launch();
            // The launch's default banner prints "BANNER 320x50". An AdBanner set to
            // SmartBannerPortrait prints SMART_BANNER.
            Assert.Contains("banner ad BANNER 320x50", Output);
            Phone.Run(() => Application.Current.MainPage.Navigation.PushAsync(
                new ContentPage { Content = new AdBanner { Size = AdBanner.Sizes.SmartBannerPortrait } }));
            Assert.Contains("banner ad SMART_BANNER", Output);
        }
    }
}
