// Stand-in for the Unity player's start: builds the scene and runs the frame loop in real time.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        bool stop = false;
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop = true; };
        Scene.Build();
        Touch.Start(); // console lines as taps (README)
        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!stop && !PlayerLoopStandIn.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            PlayerLoopStandIn.Tick((float)Math.Min(now - last, 0.1));
            last = now;
            Thread.Sleep(16);
        }
        if (stop) PlayerLoopStandIn.SendApplicationMessage("OnApplicationQuit");
    }
}
