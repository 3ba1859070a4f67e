// Stand-in for Android's launcher: starts the activity marked MainLauncher and runs the headless screen on the
// terminal's input, one command a line, until "quit" or the end of the input.
using System;
using Android.Host;

Console.WriteLine("Android host stand-in. Commands: tap <n|text>, type <n|placeholder> <text>, select <row>, back, answer accept|cancel, network wifi|mobile|none, wait <seconds>, look, quit");
Screen.Launch();
Console.Write(Screen.Look());
string line;
while ((line = Console.ReadLine()) != null)
{
    var shown = Screen.Run(line);
    if (shown == null)
        break;
    Console.Write(shown);
}
