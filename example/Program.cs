// Starts the game as the engine would on a phone: loads the scene and plays it with typed commands.
// --keyboard: a device without touch; --memory MB: the device's memory (1024 MB unless said).
using System;
using UnityEngine;

for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--keyboard") Input.touchSupported = false;
    else if (args[i] == "--memory") SystemInfo.systemMemorySize = int.Parse(args[++i]);
}
Engine.LoadScene(Scene.Build);
Host.Run(Console.In);
