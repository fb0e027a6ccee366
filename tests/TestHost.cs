using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh engine, data folder, save game and the Player's scenes and prefabs.</summary>
public abstract class TestHost
{
    protected TestHost()
    {
        Start();
    }

    /// <summary>A fresh start of the app, on a new data folder or the one given.</summary>
    protected static void Start(string data = null)
    {
        if (data == null)
            Host.Reset();
        else
            Host.Reset(data);
        // The save game is static: read it again from the data folder.
        GameData.Load();
        Scenes.Register();
    }

    /// <summary>A Player command's answer: "ok", or why not.</summary>
    protected static void Ok(string answer)
    {
        Assert.Equal("ok", answer);
    }

    /// <summary>Saves the game with the given time stamp (in ticks) set long ago, so it has come.</summary>
    protected static void SaveLongAgo(string ticks)
    {
        GameData.Save();
        string file = Path.Combine(Application.persistentDataPath, "savegame.json");
        File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"" + ticks + "\":\\d+", "\"" + ticks + "\":0"));
        GameData.Load();
    }
}

/// <summary>A showroom scene as GameManager loads it; paths are under its screen.</summary>
public abstract class ShowroomTest : TestHost
{
    readonly string scene, screen;

    protected ShowroomTest(string scene, string screen)
    {
        this.scene = scene;
        this.screen = "Canvas/" + screen + "/";
    }

    protected void Open()
    {
        SceneManager.LoadScene(scene);
        Host.Run(0.3f);
    }

    protected void Tap(string path)
    {
        Ok(Commands.Tap(screen + path));
    }

    protected string Text(string path)
    {
        return Host.FindByPath(screen + path).GetComponent<Text>().text;
    }

    protected bool Active(string path)
    {
        return Host.FindByPath(screen + path).activeInHierarchy;
    }

    protected bool Interactable(string path)
    {
        return Host.FindByPath(screen + path).GetComponent<Button>().interactable;
    }

    /// <summary>After the fade: the main scene, and the save game as the showroom left it.</summary>
    protected static void BackInMain()
    {
        Host.Run(0.3f);
        GameData.Load();
        Assert.Equal(GameManager.mainScene, SceneManager.GetActiveScene().buildIndex);
    }
}
