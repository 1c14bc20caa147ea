// Starts the game as Unity would, then takes the player's taps as commands from standard input (see README).
using System;

Scene.Load();
Console.WriteLine("ready: click PATH, show PATH, wait SECONDS");
string line;
while ((line = Console.ReadLine()) != null)
{
    try
    {
        Scene.Run(line);
    }
    catch (Exception e)
    {
        // As Unity does, a script's exception is logged and the game goes on.
        Console.WriteLine(e);
    }
}
