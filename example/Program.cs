// The host's part, the start: sets the project's layers, makes the prefabs, registers the scenes and
// runs the stand-in player on standard input, from MainMenu.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Setup()
    {
        Player.layers[8] = "Ground";
        Player.layers[9] = "Surface";
        Player.Build(Scenes.MakePrefabs);
        Player.scenes["MainMenu"] = Scenes.MainMenu;
        Player.scenes["TestingScene"] = Scenes.TestingScene;
    }

    public static void Main()
    {
        Setup();
        SceneManager.LoadScene("MainMenu");
        Player.Run(Console.In);
    }
}
