/*
 * Plain data for one movie: title, synopsis, thumbnail image, file name, full path and a featured
 * flag.
 */
using Xamarin.Forms;

namespace MovieTrailer.Model
{
    public class Movie
    {
        public string Title { get; set; }
        public string Synopsis { get; set; }
        public ImageSource Thumbnail { get; set; }
        public string FullPath { get; set; }
        public string FileName { get; set; }
        public bool IsFeatured{ get; set; }
    }
}
