/*
 * Holds the movie chosen for a detail screen. On PlayCommand it wraps that movie in a new
 * PlayerViewModel, binds it to a new PlayerPage and pushes the page onto the main page's
 * navigation stack.
 */
using System.Windows.Input;
using MovieTrailer.View;
using Xamarin.Forms;

namespace MovieTrailer.ViewModel
{
    public class DetailViewModel : BaseViewModel
    {
        Model.Movie selectedMovie;
        public Model.Movie SelectedMovie
        {
            get => selectedMovie;
            set
            {
                selectedMovie = value;
                OnPropertyChanged("SelectedMovie");
            }
        }
        public ICommand PlayCommand => new Command(() =>
        {
            var viewModel = new PlayerViewModel
            {
                SelectedMovie = selectedMovie
            };

            var page = new PlayerPage
            {
                BindingContext = viewModel
            };

            // The push is not awaited, so the command returns before navigation finishes.
            Application.Current.MainPage.Navigation.PushAsync(page);          

        });
    }
}
