// Starts the game: loads MainMenu, then reads the player's commands, one a line, and prints the
// screen after each. The end of the input, or Quit, ends it.
using System;
using Stubs;

Scenes.Register();
Engine.Load("MainMenu");
Engine.Frame();
Console.Write(Scenes.Screen());
string line;
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + line);
    Console.Write(Scenes.Command(line));
    Console.Write(Scenes.Screen());
}
