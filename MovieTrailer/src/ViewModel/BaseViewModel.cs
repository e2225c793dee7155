/*
 * Base class that raises PropertyChanged so bound views refresh. OnPropertyChanged defaults the
 * property name to the calling member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace MovieTrailer.ViewModel
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
