using System;
using UnityEngine;

// The start: builds the scene, lets it settle, then reads one command a line from standard input.
public static class Program
{
    public static void Main()
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        var scene = ShopScene.Build();
        var commands = new Commands(scene, Console.Out);
        Commands.Frames(1f);
        Console.WriteLine("Mask Shop. Commands: show, click NAME, rclick NAME, hover NAME, leave NAME, " +
                          "drag NAME TARGET|X Y, scroll NAME DY, key K, wait SECONDS, quit");
        while (true)
        {
            Console.Write("> ");
            string line = Console.ReadLine();
            if (line == null) break;
            if (Console.IsInputRedirected) Console.WriteLine(line);
            if (!commands.Run(line)) break;
        }
    }
}
