// Stand-in for Mono.Android (not served; no Android runs here): only what the Android part calls, on
// the stand-in phone, whose storage is /storage/emulated/0 on this machine.
using System;

namespace Android.Content
{
    public class Context
    {
        /// <summary>As Xamarin.Android names it when the manifest does not: the app's assembly name in lower case.</summary>
        public string PackageName => Phone.Activity.GetType().Assembly.GetName().Name.ToLowerInvariant();

        public Java.IO.File GetExternalFilesDir(string type)
        {
            var path = System.IO.Path.Combine("/storage/emulated/0/Android/data", PackageName, "files", type ?? "");
            System.IO.Directory.CreateDirectory(path);
            return new Java.IO.File(path.TrimEnd('/'));
        }
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.App
{
    public class Application : Content.Context
    {
        public static Content.Context Context { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    /// <summary>Its lifecycle is driven by the phone; Finish is recorded there.</summary>
    public class Activity : Content.Context
    {
        public bool IsFinishing { get; private set; }

        protected virtual void OnCreate(OS.Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }

        internal void Create() => OnCreate(null);
        internal void Start() => OnStart();
        internal void Resume() => OnResume();
        internal void Pause() => OnPause();
        internal void Stop() => OnStop();

        public void Finish()
        {
            if (!IsFinishing)
                Console.WriteLine("activity finished: " + GetType().Name);
            IsFinishing = true;
        }

        public void FinishAffinity() => Finish();
    }
}

namespace Java.Lang
{
    public class Thread
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep((int)millis);
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path) => AbsolutePath = path;
        public string AbsolutePath { get; }
    }
}
