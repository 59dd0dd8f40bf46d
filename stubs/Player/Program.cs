// Stand-in for the Unity player: boots scene 0 and runs frames, taking the device's input from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        // The device is a phone: a touch screen.
        Input.touchSupported = true;
        Device.Boot();
        while (true)
        {
            string line;
            if (lines.TryTake(out line))
            {
                if (!Device.Run(line, Console.Out)) return;
            }
            else if (lines.IsCompleted)
            {
                EngineLoop.Reset();
                return;
            }
            EngineLoop.Tick();
        }
    }
}
