// Launches MainActivity on the stand-in phone, as Android does, then reads taps from standard input,
// one a line: "select N" or "tap TEXT". At the end of input the app goes to the background; when the
// app closes itself the program ends at once.
using System;
using Android;
using MovieTrailer.Droid;

Phone.Launch<MainActivity>();
string line;
while (!Phone.Closed && (line = Console.ReadLine()) != null)
{
    var words = line.Trim().Split(' ', 2);
    if (words[0] == "select" && words.Length == 2 && int.TryParse(words[1], out var n))
        Phone.Select(n);
    else if (words[0] == "tap" && words.Length == 2)
        Phone.Tap(words[1]);
    else if (line.Trim() != "")
        Console.WriteLine("taps are 'select N' or 'tap TEXT'");
}
Phone.Background();
