// The start: loads the scene (an optional first argument seeds Random), then runs one typed command
// a line and prints the status line after each, until the input ends.
using System;

Game.Load(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount);
Console.WriteLine(Game.Status());
string line;
while ((line = Console.ReadLine()) != null)
    Console.WriteLine(Game.Run(line));
