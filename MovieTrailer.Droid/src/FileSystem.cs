/*
 * Gives shared code, through DependencyService, the absolute path of the app's own external files
 * directory; the null type asks for its root, not a typed subfolder.
 */
using MovieTrailer.Droid.Services;
using MovieTrailer.Model;
using Xamarin.Forms;

[assembly: Dependency(typeof(FileSystem))]
namespace MovieTrailer.Droid.Services
{
    /// <summary>
    /// The app's external files folder, e.g. /storage/emulated/0/Android/data/movietrailer.droid/files.
    /// </summary>
    public class FileSystem : IFileSystem
    {
        public string GetExternalStorage()
        {
            return Android.App.Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }
    }
}
