// Stand-in for Xamarin.Essentials: the package is served, but off a phone every call used here throws.
// The stand-in phone: a permission is granted once it is requested (the user allows), and the share
// sheet and the browser write a line naming what was shared or opened.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Denied, Granted }

    public static class Permissions
    {
        static readonly HashSet<Type> granted = new HashSet<Type>();

        public abstract class BasePermission { }
        public class StorageRead : BasePermission { }
        public class StorageWrite : BasePermission { }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission
        {
            lock (granted)
                return Task.FromResult(granted.Contains(typeof(TPermission)) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission
        {
            lock (granted)
                granted.Add(typeof(TPermission));
            Console.WriteLine("permission granted: " + typeof(TPermission).Name);
            return CheckStatusAsync<TPermission>();
        }
    }

    public static class DeviceInfo
    {
        public static string Model => "StandIn";
        public static string Name => "Stand-in phone";
        public static string Manufacturer => "none";
        public static string VersionString => "10";
        public static string Idiom => "Phone";
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request) => Sheet(request.Title, request.Uri);

        public static Task RequestAsync(ShareFileRequest request) => Sheet(request.Title, request.File.FullPath);

        static Task Sheet(string title, string shared)
        {
            Console.WriteLine("share sheet: " + title + ": " + shared);
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode { SystemPreferred }

    public static class Browser
    {
        /// <summary>Refuses a string that is not an absolute URI (UriFormatException).</summary>
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("browser: " + new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
