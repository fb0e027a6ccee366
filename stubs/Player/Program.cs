// The start: plays Unity's part for the game's scripts. It registers the scenes and prefabs, loads
// scene 1 (the main scene), runs frames of 1/60 s and reads commands from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "game-player");
        Host.Reset(folder);
        Host.EchoLog = true;
        int link = Array.IndexOf(args, "--link");
        if (link >= 0 && link + 1 < args.Length)
            Host.LaunchIntentData = args[link + 1];
        Scenes.Register();
        SceneManager.LoadScene(GameManager.mainScene);
        // The start screen's fade in: clicks count once it is over.
        Host.Run(0.5f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Console.WriteLine(Commands.Run(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }
}
