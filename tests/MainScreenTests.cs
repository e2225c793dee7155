using System.IO;
using System.Linq;
using Android;
using MediaManager;
using MovieTrailer.View;
using MovieTrailer.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace MovieTrailer.Tests
{
    public class MainScreenTests : AppTest
    {
        /// <summary>
        /// These casts throw if the main page isn't a NavigationPage whose root page is bound to a
        /// MovieListViewModel.
        /// </summary>
        static MovieListViewModel ViewModel => (MovieListViewModel)((NavigationPage)Application.Current.MainPage).RootPage.BindingContext;

        /// <summary>
        /// Rows given to Phone.Select start at 1: a clip at index 1 becomes row 2, and a name not
        /// listed gives -1 + 1, which is row 0.
        /// </summary>
        static void Select(string fileName) => Phone.Select(ViewModel.WatchList.ToList().FindIndex(clip => clip.FileName == fileName) + 1);

        /// <summary>
        /// The whole byte contents are compared, so a save must copy the clip exactly, not just
        /// create a file with that name.
        /// </summary>
        static void AssertSaved(string fileName, string savedAs) =>
            Assert.Equal(File.ReadAllBytes(Statuses + fileName), File.ReadAllBytes(savedAs));

        [Fact]
        public void TheScanListsEachClipOnceAndAddsNewOnesOnResume()
        {
            Clip("a.mp4");
            Clip("b.mp4");
            // This file lacks the ftyp header and the .mp4 extension, so only the two clips count
            // toward "list of 2".
            File.WriteAllText(Statuses + "c.jpg", "jpeg");
            Launch();
            Assert.Contains("list of 2", Output);
            Assert.All(ViewModel.WatchList, clip => Assert.NotNull(clip.Thumbnail));

            // d.mp4 shows up only after a background and foreground, so the list is rebuilt on
            // resume. A Resume count of 2 means the launch counted one as well.
            Clip("d.mp4");
            Phone.Background();
            Phone.Foreground();
            Assert.Contains("list of 3", Output);
            Assert.Equal(new[] { "a.mp4", "b.mp4", "d.mp4" }, ViewModel.WatchList.Select(clip => clip.FileName).OrderBy(name => name));
            Assert.Equal("2", Count("Resume"));
        }

        [Fact]
        public void TheScanSkipsABrokenClipAndTellsOfNoClipsAndNoFolder()
        {
            Clip("a.mp4");
            // A bad .mp4 beside a good one: the scan alerts error 303 but still lists the good
            // clip.
            File.WriteAllText(Statuses + "broken.mp4", "not a video");
            Launch();
            Assert.Contains("alert: Error 303..... ", Output);
            Assert.Contains("list of 1", Output);
            Phone.Background();

            // With the folder empty, the app alerts and lists zero clips with the no-video text.
            File.Delete(Statuses + "a.mp4");
            File.Delete(Statuses + "broken.mp4");
            Launch();
            Assert.Contains("alert: No video found in status", Output);
            Assert.Contains("list of 0:  No video found", Output);
            Phone.Background();

            // With the status folder itself gone, the app alerts that the phone is not compatible
            // and closes instead of listing.
            Directory.Delete(Statuses);
            Launch();
            Assert.Contains("alert: Sorry your phone is not compatible", Output);
            Assert.True(Phone.Closed);
        }

        [Fact]
        public void SelectingAClipPlaysItAndLeavingThePagePauses()
        {
            Clip("a.mp4");
            Clip("b.mp4");
            Launch();
            // Row 2 is WatchList[1], since rows start at 1.
            Phone.Select(2);
            Assert.Equal(ViewModel.WatchList[1].FullPath, CrossMediaManager.Current.Playing.MediaUri);
            Assert.Equal(MediaPlayerState.Playing, CrossMediaManager.Current.State);
            // Going to the background pauses playback; it does not stop it.
            Phone.Background();
            Assert.Equal(MediaPlayerState.Paused, CrossMediaManager.Current.State);
        }

        [Fact]
        public void SaveCopiesTheSelectedClipOnce()
        {
            // Downloads already holds a b.mp4 with other content, which must survive the save of
            // b. gone.mp4 is listed at launch and its file is deleted later to make its save fail.
            Clip("a.mp4", "first");
            Clip("b.mp4", "second");
            Clip("gone.mp4");
            Directory.CreateDirectory(Downloads);
            File.WriteAllText(Downloads + "b.mp4", "other content");
            Launch();
            // With nothing selected, Save alerts and counts NoSelection instead of copying.
            Phone.Tap("Save");
            Assert.Contains("alert: Selection: Select a clip first", Output);
            Assert.Equal("1", Count("NoSelection"));

            Select("a.mp4");
            Phone.Tap("Save");
            AssertSaved("a.mp4", Downloads + "a.mp4");
            Assert.Contains("toast: Video saved", Output);
            Assert.Equal("1", Count("Save"));

            // A second save of the same clip is refused and the loading dialog still closes. The
            // file count of three shows that no extra copy was written.
            Phone.Tap("Save");
            Assert.Contains("toast: Clip Already saved", Output);
            Assert.True(LoadingHidden);
            Assert.Equal("1", Count("ClipAlreadySaved"));
            Assert.Equal(3, Directory.GetFiles(Downloads).Length);

            // A same-named file with other content does not count as already saved. The clip is
            // stored under a one- or two-digit prefix instead, e.g. 7_b.mp4.
            Select("b.mp4");
            Phone.Tap("Save");
            var renamed = Assert.Single(Directory.GetFiles(Downloads, "*_b.mp4"));
            Assert.Matches(@"/\d{1,2}_b\.mp4$", renamed);
            AssertSaved("b.mp4", renamed);
            Assert.Equal("2", Count("Save"));

            // The clip is still listed but its file is gone, so the copy fails: an error toast,
            // and error node 2 counted once.
            File.Delete(Statuses + "gone.mp4");
            Select("gone.mp4");
            Phone.Tap("Save");
            Assert.Contains("toast: Error occured while saving", Output);
            Assert.StartsWith("1 § 2_§_ ", Count("zError2"));
        }

        [Fact]
        public void SaveAllCopiesEveryListedClip()
        {
            Clip("a.mp4", "first");
            Clip("b.mp4", "second");
            Clip("gone.mp4");
            Launch();
            // The file is deleted after the scan, so Save All still tries it. The two good clips
            // are copied anyway, and error 6 is counted once.
            File.Delete(Statuses + "gone.mp4");
            Phone.Tap("Save All");
            AssertSaved("a.mp4", Downloads + "a.mp4");
            AssertSaved("b.mp4", Downloads + "b.mp4");
            Assert.Contains("toast: Error occured while saving", Output);
            Assert.StartsWith("1 § 6_§_ ", Count("zError6"));
            Phone.Background();

            // After a relaunch, every clip already exists in Downloads, so no renamed duplicates
            // appear. The *.mp4 count stays 2 and SaveAll reaches 2.
            Launch();
            Phone.Tap("Save All");
            Assert.Contains("toast: All videos saved", Output);
            Assert.Equal(2, Directory.GetFiles(Downloads, "*.mp4").Length);
            Assert.Equal("2", Count("SaveAll"));
        }

        [Fact]
        public void ShareOffersTheSelectedClip()
        {
            Clip("a.mp4");
            Launch();
            Select("a.mp4");
            Phone.Tap("Share");
            Assert.Contains("share sheet: Status: " + Statuses + "a.mp4", Output);
            Assert.Equal("1", Count("Share"));
        }

        [Fact]
        public void InfoShowsTheTutorialAndOpensItsLinkWhereThereIsOne()
        {
            // With no tutorial link (AppTest sets it to "0"), Info shows the text but opens no
            // browser.
            Launch();
            Phone.Tap("Info");
            Assert.Contains("alert: Tutorial: First watch the status video", Output);
            Assert.DoesNotContain("browser:", Output);
            Phone.Background();

            // Key "1" stays below the version that closes the app. The link stored here is read at
            // the next launch, which adds the help button and opens the link.
            Database.Child("MinAppVersion").PutAsync(new FirebaseHelper.AppversionNode { Key = "1", TutorialLink = "https://example.com/tutorial" }).Wait();
            Launch();
            Phone.Tap("Info");
            Assert.Contains("[Watch Video for more help]", Output);
            Assert.Contains("browser: https://example.com/tutorial", Output);
        }

        [Fact]
        public void ShareAppOffersTheStoreLink()
        {
            Launch();
            Phone.Tap("Share App");
            // Only the store URL prefix is checked; the text after id= is left open.
            Assert.Contains(": https://play.google.com/store/apps/details?id=", Output);
            Assert.Equal("1", Count("ShareApp"));
        }

        [Fact]
        public void PlayOnTheDetailPageOpensThePlayerOnItsClip()
        {
            Clip("a.mp4");
            Launch();
            var clip = ViewModel.WatchList[0];
            // The detail page is pushed by hand through Phone.Run, with a view model holding the
            // first clip. PLAY must open PlayerPage on that clip's path.
            Phone.Run(() => Application.Current.MainPage.Navigation.PushAsync(
                new DetailPage { BindingContext = new DetailViewModel { SelectedMovie = clip } }));
            Phone.Tap("PLAY");
            Assert.Contains("screen: PlayerPage", Output);
            Assert.Equal(clip.FullPath, CrossMediaManager.Current.Playing.MediaUri);
        }
    }
}
