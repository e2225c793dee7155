using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MovieTrailer.View {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class PlayerPage : ContentPage {
        public PlayerPage()
        {
            // Video source binds to SelectedMovie.FullPath, so callers must set BindingContext.
            InitializeComponent ();
        }
    }
}
