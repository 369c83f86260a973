// The start: plays the engine's part. It builds the scenes in code, loads "testmenu", runs the frame loop and reads
// commands from standard input, one a line (see README.md).
using System;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        Engine.RegisterScene("testmenu", () => { });
        Engine.LoadScene("testmenu");
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            if (words[0] == "quit") break;
            if (words[0] == "wait") Engine.Run(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
            else if (words[0] != "") Console.WriteLine("unknown command: " + words[0]);
        }
    }
}
