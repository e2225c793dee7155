/*
 * Records per-user usage counters in a Firebase Realtime Database and gates startup on a minimum
 * app version. CheckUser is the entry point: it asks for storage read and write permission, runs
 * CheckVersion, sets the shared static UserId from saved app properties, from an id file on
 * external storage or by registering a new user through AddUser, and then bumps the Start counter.
 * Each Add* method reads one node under Users/<UserId>, adds one to its Key and writes it back
 * with the current tick count, so each one depends on UserId being resolved first. Failures inside
 * these methods are caught and dropped.
 */
using System;
using Xamarin.Essentials;
using System.Threading.Tasks;
using Firebase.Database;
using System.Collections.Generic;
using System.IO;
using Xamarin.Forms;
using MovieTrailer.Services;
using Acr.UserDialogs;
using System.Runtime.CompilerServices;

namespace MovieTrailer.ViewModel
{
    public class FirebaseHelper
    {
        /// <summary>
        /// One client shared by every method; each call builds its own child path, such as
        /// Users/&lt;UserId&gt;/Save.
        /// </summary>
        private static FirebaseClient firebase = new FirebaseClient("https://app-database.example/");
        /// <summary>
        /// Every counter path is built from this id; it stays "0" until CheckUser resolves it, so
        /// counters bumped earlier land under Users/0.
        /// </summary>
        public static string UserId = "0";
        /// <summary>
        /// CheckVersion compares this with the MinAppVersion Key and closes the app when this value
        /// is lower.
        /// </summary>
        public static int appversion = 5;
        /// <summary>
        /// Set to true, together with tutorialLink, only by CheckVersion and only when the server
        /// gives a non-empty TutorialLink.
        /// </summary>
        public static bool tutorialBtn = false;
        public static string tutorialLink = "0";
        /// <summary>
        /// One counter node: Key is the count and Lastupdated is DateTime.Now.Ticks, both stored as
        /// strings here.
        /// </summary>
        public class Node
        {
            public string Key { get; set; }
            public string Lastupdated { get; set; }
        }
        /// <summary>
        /// The MinAppVersion node: Key must parse as an int, and TutorialLink may be empty.
        /// </summary>
        public class AppversionNode
        {
            public string Key { get; set; }
            public string TutorialLink { get; set; }
        }

        /// <summary>
        /// Initial record AddUser writes under Users/&lt;id&gt;; the counters it sets start at "0",
        /// while Install and Device carry a version tag and a device description.
        /// </summary>
        public class User
        {
            public Node Save { get; set; }
            public Node SaveAll { get; set; }
            public Node Resume { get; set; }
            public Node Share { get; set; }
            public Node MyProperty { get; set; }
            public Node NoSelection { get; set; }
            public Node ClipAlreadySaved { get; set; }
            public Node Start { get; set; }
            public Node Install { get; set; }
            public Node Device { get; set; }
            public Node zError1 { get; set; }
            public Node zError2 { get; set; }
            public Node zError3 { get; set; }
            public Node zError4 { get; set; }
            public Node zError5 { get; set; }
            public Node zError6 { get; set; }
            public Node zError7 { get; set; }
            public Node zError8 { get; set; }
            public Node zError9 { get; set; }
            public Node zError10 { get; set; }
        }


        public static async Task CheckUser()
        {
            // Request results aren't checked, so the method carries on whether or not read and
            // write access is granted.
            var readStatus = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (readStatus != PermissionStatus.Granted)
            {
                await Xamarin.Essentials.Permissions.RequestAsync<Permissions.StorageRead>();
            }

            var writeStatus = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (writeStatus != PermissionStatus.Granted)
            {
                await Xamarin.Essentials.Permissions.RequestAsync<Permissions.StorageWrite>();
            }
            // Runs before the id is resolved, so the version check and its alert come before any
            // user is created or counted.
            await CheckVersion();
            // The id is looked up in this order: saved app property, then the file AddUser writes
            // into this folder, then a new registration.
            string downloadFolder = @"/storage/emulated/0/DCIM/WhatsAppStatusDownloads/";
            if (Application.Current.Properties.ContainsKey("UserID"))
            {
                UserId = Application.Current.Properties["UserID"].ToString();
            }
            else if (File.Exists(downloadFolder + "Data"))
            {
                UserId = File.ReadAllText(downloadFolder + "Data");
            }
            else
            {
                await AddUser();
            }
            // Counts this launch under whichever id was chosen above.
            await AddStart();
        }

        /// <summary>
        /// Registers a new user: derives an id from the stored user total, writes the user's nodes,
        /// updates the total, then saves the id to app properties and to a file.
        /// </summary>
        public static async Task AddUser()
        {

            try
            {
                int total = 0;
                // TotalUsers holds the last number handed out. Example: a stored Key of 4 gives
                // total 5 and an id like "5_4821"; with no node yet total stays 0, and 0 is what
                // gets stored.
                var checknode = await firebase
                .Child("TotalUsers")
                .OnceSingleAsync<Node>();
                if (checknode != null)
                {
                    total = int.Parse(checknode.Key) + 1;
                }
                // The random suffix runs from 100 to 9999, because Next excludes its upper bound,
                // which keeps apart users that read the same total.
                string id = total.ToString() + "_" + new Random().Next(100, 10000).ToString();
                // Set before the writes below, since they build their paths from UserId.
                UserId = id;
                await firebase
                .Child("Users/" + UserId + "/Install")
                .PutAsync(new Dictionary<string, string>
                    {
                    {"Key", DateTime.Now.Ticks.ToString()},
                    });
                await firebase
                .Child("Users/" + UserId + "/Device")
                .PutAsync(new Dictionary<string, string>
                    {
                    {"Key", DeviceInfo.Model + "_" + DeviceInfo.Name + "_" + DeviceInfo.Manufacturer + "_" + DeviceInfo.VersionString + "_" + DeviceInfo.Idiom},
                    });
                // This write to the parent path carries Install and Device again, now with
                // Install's Key as "V5", along with all the other initial counters.
                await firebase.Child("Users/" + UserId)
                    .PutAsync(new User()
                    {
                        Save = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        SaveAll = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        Resume = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        Share = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        Start = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        ClipAlreadySaved = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        NoSelection = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        Install = new Node { Key = "V5", Lastupdated = DateTime.Now.Ticks.ToString() },
                        Device = new Node { Key = DeviceInfo.Model + "_" + DeviceInfo.Name + "_" + DeviceInfo.Manufacturer + "_" + DeviceInfo.VersionString + "_" + DeviceInfo.Idiom, Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError1 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError2 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError3 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError4 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError5 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError6 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError7 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError8 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError9 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                        zError10 = new Node { Key = "0", Lastupdated = DateTime.Now.Ticks.ToString() },
                    });
                // Stores the total just used, so the next registration takes the following number.
                await firebase.Child("TotalUsers/")
                    .PutAsync(new
                    {
                        Key = total,
                        UID = DateTime.Now.Ticks.ToString(),
                    });
                // Saving the id here lets CheckUser find it on later launches without a database
                // read.
                Application.Current.Properties["UserID"] = id;
                Application.Current.SavePropertiesAsync();
                string downloadFolder = @"/storage/emulated/0/DCIM/WhatsAppStatusDownloads/";
                if (!Directory.Exists(downloadFolder))
                    Directory.CreateDirectory(downloadFolder);
                // CreateText creates or empties the file and is disposed at once; WriteAllText
                // then puts only the id in it, which CheckUser reads back whole.
                File.CreateText(downloadFolder + "Data").Dispose();
                File.WriteAllText(downloadFolder + "Data", id);
            }
            catch (Exception ex)
            {
                // Also not awaited. Any failure along the way skips all the remaining writes; once
                // the database writes are done the id is already in the app properties.
                AddError(10, ex.Message);
            }
        }
        /// <summary>
        /// Counter pattern shared by the Add* methods: read the node, treat a missing one as "0",
        /// and write back Key + 1 with the current ticks. Example: Key "7" becomes 8. A non-numeric
        /// Key or a network error lands in the empty catch, leaving the counter as it was.
        /// </summary>
        public static async Task AddSave()
        {
            try
            {

                Node node = await firebase
                   .Child("Users/" + UserId + "/Save")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                // The read and the write are separate requests, and the value written is one more
                // than the one read.
                await firebase
                .Child("Users/" + UserId + "/Save")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same read, increment and write as AddSave, on the SaveAll node.
        /// </summary>
        public static async Task AddSaveAll()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/SaveAll")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/SaveAll")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same counter pattern as AddSave, on the Resume node.
        /// </summary>
        public static async Task AddResume()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/Resume")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/Resume")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same counter pattern as AddSave, on the Share node.
        /// </summary>
        public static async Task AddShare()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/Share")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/Share")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// CheckUser bumps this once per call, after the id is resolved; same counter pattern as
        /// AddSave.
        /// </summary>
        public static async Task AddStart()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/Start")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/Start")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Reads MinAppVersion and either closes the app or records the tutorial link; a missing
        /// node counts as version 0, so it never blocks.
        /// </summary>
        public static async Task CheckVersion()
        {
            try
            {
                AppversionNode node = await firebase
               .Child("MinAppVersion")
               .OnceSingleAsync<AppversionNode>();
                if (node == null)
                {
                    node = new AppversionNode();
                    node.Key = "0";
                    node.TutorialLink = "";
                }
                // Example: with appversion 5, a Key of "6" closes the app, while "5" or lower
                // carries on. A Key that isn't an integer throws into the catch, so startup goes
                // on without the tutorial fields being set.
                if (appversion < int.Parse(node.Key))
                {
                    // closeApplication runs once the alert is closed.
                    await UserDialogs.Instance.AlertAsync("Kindly update the app");

                    DependencyService.Get<ICloseApplication>().closeApplication();
                }
                else
                {
                    // The tutorial fields are set only on this path and only for a non-empty link;
                    // otherwise they keep their defaults.
                    if (!string.IsNullOrEmpty(node.TutorialLink))
                    {
                        tutorialBtn = true;
                        tutorialLink = node.TutorialLink;
                    }
                }
            }
            catch (Exception f)
            {

            }
        }
        /// <summary>
        /// Same counter pattern as AddSave, on the ClipAlreadySaved node.
        /// </summary>
        public static async Task AddClipAlreadySaved()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/ClipAlreadySaved")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/ClipAlreadySaved")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same counter pattern as AddSave, on the NoSelection node.
        /// </summary>
        public static async Task AddNoSelection()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/NoSelection")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/NoSelection")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Counts under "zError&lt;no&gt;", set up by AddUser; Key holds "&lt;count&gt; § &lt;no&gt;_§_ &lt;text&gt;".
        /// </summary>
        public static async Task AddError(int no, string error = "")
        {
            // Any exception here, a badly formed Key included, is caught, so the returned task
            // never faults.
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/zError" + no.ToString())
                   .OnceSingleAsync<Node>();
                // A missing node, such as an error number AddUser never set up, starts from "0".
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                // Only the text before the first " § " is parsed as the count. Example: "3 § 10_§_
                // timeout" gives 3, so the new Key is "4 § 10_§_ " plus the new text; the initial
                // "0" has no separator and gives 1. Only the latest error text is kept.
                await firebase
                .Child("Users/" + UserId + "/zError" + no.ToString())
                .PutAsync(new
                {
                    Key = (int.Parse(node.Key.Split(new[] { " § " }, StringSplitOptions.None)[0]) + 1).ToString() + " § " + no.ToString() + "_§_ " + error,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Same counter pattern as AddSave on a ShareApp node, which AddUser's initial record
        /// doesn't include, so the first call starts from "0".
        /// </summary>
        public static async Task AddShareApp()
        {
            try
            {
                Node node = await firebase
                   .Child("Users/" + UserId + "/ShareApp")
                   .OnceSingleAsync<Node>();
                if (node == null)
                {
                    node = new Node();
                    node.Key = "0";
                }
                await firebase
                .Child("Users/" + UserId + "/ShareApp")
                .PutAsync(new
                {
                    Key = int.Parse(node.Key) + 1,
                    Lastupdated = DateTime.Now.Ticks.ToString(),
                });
            }
            catch (Exception e)
            {
            }
        }
    }
}
