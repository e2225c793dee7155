// Stand-in for Acr.UserDialogs (not served): the phone's dialogs. Each one shows by writing one line
// to standard output that says what kind it is and its text.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading(string title) => Console.WriteLine("loading: " + title);

        public void HideLoading() => Console.WriteLine("loading hidden");

        public void Toast(string message, TimeSpan dismissTimer) => Console.WriteLine("toast: " + message);

        public void Alert(string message, string title = null, string okText = "OK") =>
            Console.WriteLine("alert: " + (title == null ? "" : title + ": ") + message + " [" + okText + "]");

        /// <summary>Completes as when OK is pressed.</summary>
        public Task AlertAsync(string message)
        {
            Alert(message);
            return Task.CompletedTask;
        }
    }
}
