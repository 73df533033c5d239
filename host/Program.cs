// The start: runs the game in the console, a typed command a line (from the terminal or a file).
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        // The player makes sure the save folder exists, as Unity does for persistentDataPath.
        System.IO.Directory.CreateDirectory(UnityEngine.Application.persistentDataPath);
        GameHost host = new GameHost();
        host.Start();
        Console.Write(host.Screen());
        Console.Write("> ");
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "") { Console.Write("> "); continue; }
            if (!host.Command(line)) Console.WriteLine("Commands: N, click NAME, key KEYCODE, type TEXT, press, mouse X Y, swipe left|right|up|down, hold KEYCODE SECONDS, hover N, drag N X Y, wait SECONDS, menu OBJECT ITEM, look, quit");
            if (host.Quit) break;
            Console.Write(host.Screen());
            Console.Write("> ");
        }
        // The end of the input closes the player, as quitting does.
        if (!host.Quit) host.Command("quit");
        Console.WriteLine();
    }
}
