/*
 * Holds the movie selected for playback, passing the name "SelectedMovie" to OnPropertyChanged on
 * each assignment.
 */
namespace MovieTrailer.ViewModel
{
    using MovieTrailer.Model;

    public class PlayerViewModel : BaseViewModel
    {
        #region Members

        private Movie selectedMovie;
        #endregion
        #region Properties
        public Movie SelectedMovie
        {
            get { return this.selectedMovie; }
            set
            {
                this.selectedMovie = value;
                // No equality check comes first, so assigning the same movie again, or null, still
                // makes this call.
                this.OnPropertyChanged("SelectedMovie");
            }
        }
        #endregion
        #region Contructor
        public PlayerViewModel()
        { }
        #endregion
    }
}
