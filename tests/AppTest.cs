using System;
using System.IO;
using Firebase.Database;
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

        /// <summary>Key of the node Users/&lt;UserId&gt;/&lt;name&gt;, or null where there is none.</summary>
        protected static string Count(string name) =>
            Database.Child("Users/" + FirebaseHelper.UserId + "/" + name).OnceSingleAsync<FirebaseHelper.Node>().Result?.Key;

        public void Dispose() => Console.SetOut(console);
    }
}
