// The start: builds the scene, runs the engine's frames and reads the player's commands, one a line, until the input ends or the game quits.
using System;
using UnityEngine;

Host.Reset("PlayerPrefs.json", Environment.TickCount);
Scene.Build();
Host.Run(3);
Console.WriteLine(Player.usage);
Console.Write(Player.Show());
string _line;
while (!Host.quitRequested && (_line = Console.ReadLine()) != null)
{
    Console.WriteLine("> " + _line);
    Console.Write(Player.Do(_line));
}
if (Host.quitRequested) Console.WriteLine("the game quit");
