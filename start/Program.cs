// Plays the part of the Unity player: loads the menu, then runs typed commands, one a line.
using System;
using UnityEngine;

namespace Start
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The game's texts are Russian: print them as UTF-8 whatever the terminal's locale.
            Console.OutputEncoding = new System.Text.UTF8Encoding(false);
            Scenes.Boot();
            Console.WriteLine("scene " + EngineHost.ActiveScene + "; commands: tap, set, drag, stick, release, key, wait, show, near, quit");
            string line;
            while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                {
                    break;
                }
                try
                {
                    Console.WriteLine(Commands.Run(line));
                }
                catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
            Console.WriteLine("quit");
        }
    }
}
