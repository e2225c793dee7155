using MovieTrailer.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MovieTrailer.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WatchListPage : ContentPage
    {
        readonly MovieListViewModel viewModel;

        /// <summary>
        /// The list is filled each time the page appears; the page disappearing pauses playback.
        /// </summary>
        public WatchListPage()
        {
            InitializeComponent();
            BindingContext = viewModel = new MovieListViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            viewModel.resumePlayer();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            viewModel.stopPlayer();
        }
    }
}
