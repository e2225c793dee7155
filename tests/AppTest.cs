using System;
using System.IO;
using Android;
using Firebase.Database;
using MovieTrailer.Droid;
using MovieTrailer.ViewModel;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MovieTrailer.Tests
{
    /// <summary>
    /// Each test starts as a new install on a new database: the app's folders on the phone emptied
    /// but for an empty status folder, FirebaseHelper's statics as a new process has them, and
    /// standard output captured.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected const string Statuses = "/storage/emulated/0/WhatsApp/Media/.Statuses/";
        protected const string Downloads = "/storage/emulated/0/DCIM/WhatsAppStatusDownloads/";
        protected static readonly FirebaseClient Database = new FirebaseClient("https://app-database.example/");
        readonly StringWriter output = new StringWriter();
        readonly TextWriter console = Console.Out;

        protected AppTest()
        {
            Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", Path.Combine(Path.GetTempPath(), "movietrailer-tests.json"));
            File.Delete(Database.DatabaseFile);
            foreach (var folder in new[] { "/storage/emulated/0/WhatsApp", Downloads, "/storage/emulated/0/Android/data/movietrailer.droid" })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            Directory.CreateDirectory(Statuses);
            FirebaseHelper.UserId = "0";
            FirebaseHelper.tutorialBtn = false;
            FirebaseHelper.tutorialLink = "0";
            Console.SetOut(TextWriter.Synchronized(output));
        }

        protected string Output => output.ToString();

        /// <summary>Whether the last loading dialog shown has been hidden.</summary>
        protected bool LoadingHidden => Output.LastIndexOf("loading hidden") > Output.LastIndexOf("loading: ");

        /// <summary>Key of the node Users/&lt;UserId&gt;/&lt;name&gt;, or null where there is none.</summary>
        protected static string Count(string name) =>
            Database.Child("Users/" + FirebaseHelper.UserId + "/" + name).OnceSingleAsync<FirebaseHelper.Node>().Result?.Key;

        protected static void Launch() => Phone.Launch<MainActivity>();

        /// <summary>A clip in the status folder: a few bytes with an "ftyp" box at byte 4.</summary>
        protected static void Clip(string name, string content = "clip")
        {
            File.WriteAllText(Statuses + name, "\0\0\0\u0018ftypmp42" + content);
        }

        /// <summary>The app goes to the background once its work has ended.</summary>
        public void Dispose()
        {
            if (Phone.Activity != null)
                Phone.Background();
            Console.SetOut(console);
        }
    }
}
