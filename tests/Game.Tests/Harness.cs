using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's scenes as the program does and drives them with the player's typed commands.
public abstract class Harness
{
    protected readonly StringWriter output = new StringWriter();

    protected Harness()
    {
        Console.SetOut(output);
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Settings.musicVolume = Settings.effectsVolume = 1;
        Program.Setup();
    }

    protected void Start(string scene)
    {
        SceneManager.LoadScene(scene);
        Player.Frame();
    }

    // Starts a battle as the play panel would.
    protected void Battle(int coins = 500)
    {
        (BattleData.mapPrefab, BattleData.startCoins, BattleData.biome, BattleData.difficulty) = (Scenes.maps[0], coins, 0, 1);
        Start("TestingScene");
    }

    protected void Type(params string[] commands)
    {
        foreach (var c in commands) Player.Command(c);
    }

    // What the commands print.
    protected string Run(params string[] commands)
    {
        int from = output.ToString().Length;
        Type(commands);
        return output.ToString().Substring(from);
    }

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    // The first object named so, active or not.
    protected static GameObject Named(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)
        .SelectMany(t => t.gameObject.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;

    protected static string TextOf(string name) => Named(name).GetComponent<Text>().text;

    // Sends an enemy along a path, as Map does for a wave; without a path it stands still.
    protected static AI Spawn(int enemy, Vector3 at, params Vector3[] path)
    {
        var ai = Object.Instantiate(Scenes.enemies[enemy]).GetComponent<AI>();
        ai.transform.position = at;
        ai.wayPoints = path;
        ai.enabled = path.Length > 0;
        UnitManager.instance.registerEnemy(ai.GetComponent<HealthComponent>());
        return ai;
    }

    protected static Vector3 At(string tile) => Named(tile).transform.position;

    protected static float Health(Component enemy) =>
        (float)typeof(HealthComponent).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(enemy.GetComponent<HealthComponent>());

    // Places the nth tower of the building list on a tile.
    protected Tower Build(int n, string tile)
    {
        Type("click Buildings", "click Build " + n, "point " + tile, "key Mouse0");
        return Named(tile).GetComponent<Tile>().tower;
    }
}
