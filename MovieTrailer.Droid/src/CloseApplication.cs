/*
 * Lets shared code close the app through DependencyService by finishing the Forms activity
 * together with the activities below it in its task.
 */
using Android.App;
using MovieTrailer.Droid.Services;
using MovieTrailer.Services;
using Xamarin.Forms;

[assembly: Dependency(typeof(CloseApplication))]
namespace MovieTrailer.Droid.Services
{
    public class CloseApplication : ICloseApplication
    {
        public void closeApplication()
        {
            ((Activity)Forms.Context).FinishAffinity();
        }
    }
}
