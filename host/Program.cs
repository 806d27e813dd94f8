// The start: `dotnet run --project host`, then type commands, one per line (see README).
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        GameHost.Start();
        string line;
        while ((line = Console.ReadLine()) != null && GameHost.Run(line))
        {
        }
        Engine.Shutdown();
    }
}
