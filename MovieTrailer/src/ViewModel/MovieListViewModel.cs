/*
 * Drives the main clip list: it scans a status-media folder on external storage for mp4 files,
 * turns each into a Movie with a frame thumbnail, and lets the user play, save, share or save all
 * of them. Nothing is scanned at construction; GetOnlineData fills WatchList only when
 * resumePlayer starts it, and the runing flag keeps a second scan from starting while one is in
 * progress. SelectedMovie, set through binding, is the clip that SelectionCommand, SaveCommand and
 * ShareCommand act on. Saves copy into StorageLocation and, when a same-named file exists, compare
 * MD5 hashes so an identical clip is reported rather than copied twice. Outcomes are reported
 * through FirebaseHelper, failures with a numeric code per catch site.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MovieTrailer.Model;
using MovieTrailer.View;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using MediaManager;
using MediaManager.Forms;
using MovieTrailer.Services;
using System.Security.Cryptography;
using System.IO;

namespace MovieTrailer.ViewModel
{
    public class MovieListViewModel : BaseViewModel
    {
        /// <summary>
        /// Read directly by the commands. Null means no clip is chosen: SaveCommand and
        /// ShareCommand answer with an alert, and SelectionCommand does nothing.
        /// </summary>
        Movie selectedMovie;
        bool _TutorialBtn;
        bool _GridVideoLoading;
        string _GridVideoLoadingText;
        ObservableCollection<Movie> watchList;
        /// <summary>
        /// Fixed folder for saved copies. It ends in a slash because file names are appended to it
        /// by plain string concatenation.
        /// </summary>
        string StorageLocation = "/storage/emulated/0/DCIM/WhatsAppStatusDownloads/";




        /// <summary>
        /// Disables the media manager's notification and its controls, starts with an empty list,
        /// calls FirebaseHelper.CheckUser and puts the grid into its loading state. The list stays
        /// empty until resumePlayer triggers GetOnlineData.
        /// </summary>
        public MovieListViewModel()
        {
          
            CrossMediaManager.Current.Notification.Enabled = false;
            CrossMediaManager.Current.Notification.ShowNavigationControls = false;
            CrossMediaManager.Current.Notification.ShowPlayPauseControls = false;

            WatchList = new ObservableCollection<Movie>();
           
            FirebaseHelper.CheckUser();
            GridVideoLoadingText = "Loading..";
            GridVideoLoading = true;
        }

 

        public Movie FeaturedMovie
        {
            // First clip flagged IsFeatured, or null when there is none or the list is null. Clips
            // added by GetOnlineData are created with IsFeatured false, so on their own they leave
            // this null.
            get => WatchList?.Where(x => x.IsFeatured).FirstOrDefault();
        }

        public Movie SelectedMovie
        {
            get => selectedMovie;
            // Raises the change even when the same clip is set again, unlike the guarded
            // properties below.
            set
            {
                selectedMovie = value;
                OnPropertyChanged("SelectedMovie");
            }
        }

        public bool TutorialBtn
        {
            get => this._TutorialBtn;
            set
            {
                // The equality guard skips the notification when the value is unchanged; the next
                // two properties work the same way.
                if (value == this._TutorialBtn)
                    return;
                this._TutorialBtn = value;
                OnPropertyChanged("TutorialBtn");
            }
        }

        public bool GridVideoLoading
        {
            get => this._GridVideoLoading;
            set
            {
                if (value == this._GridVideoLoading)
                    return;

                this._GridVideoLoading = value;
                OnPropertyChanged("GridVideoLoading");
            }
        }

        public string GridVideoLoadingText
        {
            get => this._GridVideoLoadingText;
            set
            {
                if (value == this._GridVideoLoadingText)
                    return;

                this._GridVideoLoadingText = value;
                OnPropertyChanged("GridVideoLoadingText");
            }
        }


     
        /// <summary>
        /// Starts a scan only when none is running. GetOnlineData is not awaited, so the resume
        /// event is recorded straight away while the scan continues. Because already listed names
        /// are skipped, a later scan only appends new clips.
        /// </summary>
        internal void resumePlayer()
        {
            if (!runing)
            {
                GetOnlineData();
            }
            FirebaseHelper.AddResume();
        }

        internal void stopPlayer()
        {
            // Only pauses. SelectionCommand stops playback before it plays the next clip.
            CrossMediaManager.Current.Pause();
        }

        public ObservableCollection<Movie> WatchList
        {
            get => watchList;
            // Replacing the collection also notifies FeaturedMovie, which is derived from it.
            // Adding to or removing from the existing collection does not raise FeaturedMovie.
            set
            {
                watchList = value;
                OnPropertyChanged("WatchList");
                OnPropertyChanged("FeaturedMovie");
            }
        }
        /// <summary>
        /// Stops any current playback, then plays the selected clip from its FullPath. With nothing
        /// selected it does nothing. A playback failure is logged as code 1 and nothing is shown to
        /// the user.
        /// </summary>
        public ICommand SelectionCommand => new Command(async () =>
        {


            if (selectedMovie != null)
            {
                try
                {
                    await CrossMediaManager.Current.Stop();
                    await CrossMediaManager.Current.Play(new FileInfo(selectedMovie.FullPath));
                }
                catch (Exception e)
                {
                    
                    FirebaseHelper.AddError(1,e.Message);
                }
            }

        });

        /// <summary>
        /// Stops playback, then either shows a loaded interstitial and defers quitting until it
        /// closes, or quits at once when no ad is loaded.
        /// </summary>
        public ICommand ExitCommand => new Command(async () =>
        {
            await CrossMediaManager.Current.Stop();

            if (DependencyService.Get<IAdInterstitial>().isloaded())
            {
                App.ShowInterstitial();
                DependencyService.Get<IAdInterstitial>().InterstitialClosed += Current_OnInterstitialClosed;
            }
            else
            {
                DependencyService.Get<ICloseApplication>().closeApplication();
            }
            
        });


        /// <summary>
        /// Detaches itself before quitting, so one subscription leads to one quit.
        /// </summary>
        private void Current_OnInterstitialClosed(object sender, EventArgs e)
        {
            UserDialogs.Instance.ShowLoading("Existing... wait...");
            DependencyService.Get<IAdInterstitial>().InterstitialClosed -= Current_OnInterstitialClosed;
            DependencyService.Get<ICloseApplication>().closeApplication();
            UserDialogs.Instance.HideLoading();
        }



        /// <summary>
        /// Copies the selected clip to StorageLocation under its own name. CopyTo without overwrite
        /// throws when that name is taken, and the catch then compares MD5 hashes: equal hashes
        /// count as already saved, different hashes mean another file holds the name. Any copy
        /// failure without a same-named file is logged as code 2.
        /// </summary>
        public ICommand SaveCommand => new Command(async () =>
        {
            UserDialogs.Instance.ShowLoading("Saving..Wait Please");
            try
            {
                if (selectedMovie != null)
                {

                    // The result of the request is not checked; the copy below is tried either
                    // way.
                    if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                    try
                    {
                        // Creates the target folder on first use, including any missing parent
                        // folders.
                        if (!Directory.Exists(StorageLocation))
                        {
                            Directory.CreateDirectory(StorageLocation);

                        }
                        new FileInfo(selectedMovie.FullPath).CopyTo(StorageLocation + selectedMovie.FileName);
                        UserDialogs.Instance.Toast("Video saved", TimeSpan.FromSeconds(3));
                        FirebaseHelper.AddSave();
                    }
                    catch (Exception ex)
                    {

                        // A same-named file in the target is treated as a name clash. Without one,
                        // the copy failed for some other reason.
                        if (new FileInfo(StorageLocation + selectedMovie.FileName).Exists)
                        {
                            string fullpathLHS = selectedMovie.FullPath;
                            string fullPathRHS = new FileInfo(StorageLocation + selectedMovie.FileName).FullName;
                            string hashLHS = string.Empty;
                            string hashrhs = string.Empty;
                            using (var md5 = MD5.Create())
                            using (var stream = File.OpenRead(fullpathLHS))
                            {
                                // Hex digest, lower-cased with the dashes removed, so the two
                                // strings compare directly. For example, bytes 0A-1B give "0a1b".
                                hashLHS = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                            }
                            using (var md5 = MD5.Create())
                            using (var stream = File.OpenRead(fullPathRHS))
                            {
                                hashrhs = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                            }
                            if (hashLHS == hashrhs)
                            {
                                UserDialogs.Instance.Toast("Clip Already saved", TimeSpan.FromSeconds(3));
                                FirebaseHelper.AddClipAlreadySaved();
                                // The early return skips the HideLoading at the end, so the dialog
                                // is closed here.
                                UserDialogs.Instance.HideLoading();
                                return;
                            }

                            // Same name but different content, so the clip is copied under a
                            // random prefix from 0 to 99, e.g. "42_" plus the file name. This copy
                            // also does not overwrite, so a prefix already in use throws out to
                            // the outer catch as code 3. No success toast is shown on this path.
                            new FileInfo(selectedMovie.FullPath).CopyTo(StorageLocation + new Random().Next(0, 100).ToString() + "_" + selectedMovie.FileName);
                            FirebaseHelper.AddSave();
                        }
                        else
                        {

                            UserDialogs.Instance.Toast("Error occured while saving", TimeSpan.FromSeconds(3));
                            FirebaseHelper.AddError(2,ex.Message);
                        }
                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Select a clip first,click on a video first", "Selection", "OK");
                    FirebaseHelper.AddNoSelection();
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the first copy attempt, including the permission calls
                // and the hashing or prefixed copy in the inner catch.
                UserDialogs.Instance.Toast("Error Restart App", TimeSpan.FromSeconds(3));
                FirebaseHelper.AddError(3, e.Message);
            }
            // Closes the loading dialog on every path except the already-saved return above.
            UserDialogs.Instance.HideLoading();
        });

        /// <summary>
        /// Opens the system share sheet with the selected clip's own file; no copy is made, though
        /// the target folder is still created. Share failures are logged as code 4 and outer
        /// failures as code 5.
        /// </summary>
        public ICommand ShareCommand => new Command(async () =>
        {
            UserDialogs.Instance.ShowLoading("Saving..Wait Please");
            try
            {
                if (selectedMovie != null)
                {

                    if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                    try
                    {
                        if (!Directory.Exists(StorageLocation))
                        {
                            Directory.CreateDirectory(StorageLocation);

                        }
           
                        await Xamarin.Essentials.Share.RequestAsync(new ShareFileRequest
                        {
                            Title = "Status",
                            File = new ShareFile(selectedMovie.FullPath)
                        });

                        // Recorded once the share request returns without throwing.
                        FirebaseHelper.AddShare();
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.Toast("Error", TimeSpan.FromSeconds(3));
                        FirebaseHelper.AddError(4, ex.Message);
                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Select a clip first,click on a video", "Selection", "OK");
                    FirebaseHelper.AddNoSelection();
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast("Error Restart App", TimeSpan.FromSeconds(3));
                FirebaseHelper.AddError(5, e.Message);
            }
            UserDialogs.Instance.HideLoading();
        });

        /// <summary>
        /// Shows the same step list in both branches. When FirebaseHelper.tutorialBtn is set, the
        /// dialog gets a second button, and choosing it opens FirebaseHelper.tutorialLink in the
        /// browser.
        /// </summary>
        public ICommand InfoCommand => new Command(async () =>
        {
            try
            {
                if (FirebaseHelper.tutorialBtn)
                {
                    var OK = await App.Current.MainPage.DisplayAlert("Tutorial", "First watch the status video on Whatsapp\n" + "1." + "Then open this app\n" +
                           "2.Select the video by clicking on it\n" +
                           "3.Click Share button \n" +
                           "4.Select Whatsapp \n" +
                            "5.Select My Status in the first row",
                            "Watch Video for more help", "Close");
                    if (OK)
                    {
                        try
                        {
                            // A browser failure is ignored: no toast is shown and nothing is
                            // logged.
                            await Browser.OpenAsync(FirebaseHelper.tutorialLink, BrowserLaunchMode.SystemPreferred);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert("Tutorial", "First watch the status video on Whatsapp\n" + "1." + "Then open this app\n" +
                           "2.Select the video by clicking on it\n" +
                           "3.Click Share button \n" +
                           "4.Select Whatsapp \n" +
                            "5.Select My Status in the first row",
                            "OK");
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast("Error Restart App", TimeSpan.FromSeconds(3));
                // Code 5 is also used by ShareCommand and ShareAppCommand, so the code alone does
                // not tell these three apart.
                FirebaseHelper.AddError(5, e.Message);
            }

        });
        /// <summary>
        /// Shares a fixed store link to the app as text and records the share.
        /// </summary>
        public ICommand ShareAppCommand => new Command(async () =>
        {
            try
            {
                await Share.RequestAsync(new ShareTextRequest
                {
                    Title = "StatusCapture",
                    Uri = "https://play.google.com/store/apps/details?id=com.ObnoDex.StatusCapture"
                });
                FirebaseHelper.AddShareApp();
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast("Error Restart App", TimeSpan.FromSeconds(3));
                FirebaseHelper.AddError(5, e.Message);
            }

        });
        /// <summary>
        /// Copies every listed clip. Per-clip failures are handled inside the loop, so the
        /// remaining clips are still tried; the final toast tells whether any of them failed.
        /// </summary>
        public ICommand SaveAllCommand => new Command(async () =>
        {
            UserDialogs.Instance.ShowLoading("Saving..Wait Please");
            try
            {
                // Starts true and is cleared by any clip whose recovery fails, so a single failure
                // changes the final toast. An empty list skips the loop and still reports "All
                // videos saved".
                bool allSaved = true;
                foreach (var clip in WatchList)
                {

                    // Unlike SaveCommand, the permission is checked again for every clip.
                    if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                    {
                        await Permissions.RequestAsync<Permissions.StorageWrite>();
                    }
                    try
                    {
                        if (!Directory.Exists(StorageLocation))
                        {
                            Directory.CreateDirectory(StorageLocation);

                        }
                        // Same no-overwrite copy as SaveCommand, so a name clash lands in the
                        // catch below.
                        new FileInfo(clip.FullPath).CopyTo(StorageLocation + clip.FileName);
                    }
                    catch (Exception e)
                    {

                        try
                        {
                            if (new FileInfo(StorageLocation + clip.FileName).Exists)
                            {
                                string fullpathLHS = clip.FullPath;
                                string fullPathRHS = new FileInfo(StorageLocation + clip.FileName).FullName;
                                string hashLHS = string.Empty;
                                string hashrhs = string.Empty;
                                using (var md5 = MD5.Create())
                                using (var stream = File.OpenRead(fullpathLHS))
                                {
                                    hashLHS = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                                }
                                using (var md5 = MD5.Create())
                                using (var stream = File.OpenRead(fullPathRHS))
                                {
                                    hashrhs = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLower();
                                }
                                // Equal hashes mean the clip is already saved. It counts as a
                                // success, and nothing is copied or reported for it.
                                if (hashLHS != hashrhs)
                                {
                                    // As in SaveCommand, this copy does not overwrite, so a random
                                    // prefix that is already taken throws to the catch below.
                                    new FileInfo(clip.FullPath).CopyTo(StorageLocation + new Random().Next(0, 100).ToString() + "_" + clip.FileName);
                                }

                            }
                            else
                            {
                                // No target file exists, so the copy failed for another reason.
                                throw e;
                            }
                        }
                        catch (Exception ex)
                        {
                            // The only place a failure is marked. It covers hashing errors, the
                            // prefixed copy and the rethrown original error.
                            allSaved = false;
                            FirebaseHelper.AddError(6, ex.Message);
                        }
                        
                    }
                }

                UserDialogs.Instance.Toast(allSaved ? "All videos saved" : "Error occured while saving", TimeSpan.FromSeconds(3));
                // Recorded even when some clips failed.
                FirebaseHelper.AddSaveAll();
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Toast("Error Restart App", TimeSpan.FromSeconds(3));
                FirebaseHelper.AddError(7, e.Message);
            }
            UserDialogs.Instance.HideLoading();
        });
      

        /// <summary>
        /// Opens the player for FeaturedMovie, not the selected clip, and does nothing when there
        /// is no featured clip.
        /// </summary>
        public ICommand PlayCommand => new Command(() =>
        {
            if (FeaturedMovie != null)
            {
                var viewModel = new PlayerViewModel
                {
                    SelectedMovie = FeaturedMovie
                };

                var page = new PlayerPage
                {
                    BindingContext = viewModel
                };
                Application.Current.MainPage.Navigation.PushAsync(page);
            }


        });
        /// <summary>
        /// True while GetOnlineData is scanning. resumePlayer reads it to avoid starting a second
        /// scan.
        /// </summary>
        bool runing;
        /// <summary>
        /// Declared async void, so callers cannot await it or see its exceptions. It reports its
        /// own errors and clears the loading state and runing at the end, both after success and
        /// after a caught failure.
        /// </summary>
        async void GetOnlineData()
        {
            // Set before the first await, so a resumePlayer call made during the scan sees it.
            runing = true;
            try
            {
                UserDialogs.Instance.ShowLoading("Loading...Please wait");
                if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
                {
                    await Permissions.RequestAsync<Permissions.StorageRead>();
                }

                if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
                {
                    await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
                string filepath = DependencyService.Get<Model.IFileSystem>().GetExternalStorage();
                // Cuts the external storage path at its first "/android", case-insensitively, to
                // reach the storage root. For example, "/storage/emulated/0/Android/data/x/files"
                // becomes "/storage/emulated/0". A path without that segment gives -1, Substring
                // throws, and the failure is logged as code 9.
                var indx = filepath.ToLower().IndexOf("/android");
                filepath = filepath.Substring(0, indx);
                DirectoryInfo df = new DirectoryInfo(filepath + "/WhatsApp/Media/.Statuses/");
                // Without the status folder the app alerts and asks to quit. The return below also
                // skips the cleanup at the end, so runing stays true and the loading dialog stays
                // open.
                if (!df.Exists)
                {
                    await UserDialogs.Instance.AlertAsync("Sorry your phone is not compatible with this app... \n we have noted and will add your mobile");
                    Xamarin.Forms.Application.Current.Quit();
                    return;
                }

                foreach (var file in df.GetFiles())
                {


                    // Matches any name that contains "mp4" anywhere, not only as the extension.
                    if (file.Name.Contains("mp4"))
                    {


                        // Skips names already listed, so repeated scans only append. Files deleted
                        // from the folder stay in the list.
                        if (!WatchList.Any(x => x.FileName == file.Name))
                        {


                            try
                            {
                                // The thumbnail is the frame at 2 seconds. A failure here skips
                                // only this file, shows an alert and logs code 8, so each bad file
                                // gives its own alert per scan.
                                var mediaItem = await CrossMediaManager.Current.Extractor.CreateMediaItem(file);
                                var time = TimeSpan.FromSeconds(2);
                                var imageThumb = (await CrossMediaManager.Current.Extractor.GetVideoFrame(mediaItem, time)).ToImageSource();
                                // Scanned clips get an empty title and synopsis and are never
                                // featured.
                                var status = new Movie()
                                {
                                    IsFeatured = false,
                                    Synopsis = "",
                                    Thumbnail = imageThumb,
                                    Title = "",
                                    FullPath = file.FullName,
                                    FileName = file.Name
                                };
                                WatchList.Add(status);

                            }
                            catch (Exception e)
                            {
                                UserDialogs.Instance.Alert("Error 303..... ");
                                FirebaseHelper.AddError(8, e.Message);
                            }
                        }
                    }
                }
                // Counts the whole list, so this fires only when no clip has ever been found, not
                // when this one scan added none.
                if (WatchList.Count == 0)
                {
                    UserDialogs.Instance.Alert("No video found in status..Kinldy watch video status to appear here");
                    // The empty-state text replaces the loading text; the grid leaves its loading
                    // state below.
                    GridVideoLoadingText = " No video found \n Watch them in whatsapp app \n then open this app";
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.Alert("Error 404..... ");
                FirebaseHelper.AddError(9, e.Message);
            }
            // Shared cleanup after the try. runing is cleared last, so a new scan can start only
            // after the grid has left its loading state.
            UserDialogs.Instance.HideLoading();
            GridVideoLoading = false;
            runing = false;
        }
    }
}
