// The game's start, in place of the Unity player: dotnet run --project player -- [--screen WxH] [--prefs FILE] [--seed N],
// then commands on standard input, one a line (see Game.Usage). After each command it prints what the screen shows.
using System;
using System.Globalization;
using UnityEngine;

CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
string screen = "1080x1920", prefs = "playerprefs.txt";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--screen")
        screen = args[i + 1];
    else if (args[i] == "--prefs")
        prefs = args[i + 1];
    else if (args[i] == "--seed")
        UnityEngine.Random.InitState(int.Parse(args[i + 1]));
}
PlayerPrefs.UseFile(prefs);
var size = screen.Split('x');
var game = new Game(float.Parse(size[0]) / float.Parse(size[1]));
Console.WriteLine(game.Status());
for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
    if (line.Trim().Length > 0)
        Console.WriteLine(game.Do(line));
