// The host's part: makes in code what the game's prefabs and scenes would hold, each object with
// what its scripts look up. The art is blank: named materials and meshes, silent clips, plain sprites.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the game's prefabs and both of its scenes in code. MakePrefabs fills the static fields
/// below once, and the scene methods only read them, so MakePrefabs has to run before either scene
/// is built. MakeMap looks up the "Ground" and "Surface" layers by name, so those names have to be
/// set before MakePrefabs runs.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Has to be set before any template is made, because Obj and Model parent the templates under
    /// it. If it were still null, they would be left at the scene root.
    /// </summary>
    static Transform prefabs;
    static Material grass, path, snowGrass, preview, blocked;
    static Mesh tile;
    static Sprite larger, smaller, equal;
    static AudioClip[] music, sounds;
    static AudioClip battleMusic;
    static GameObject tree, snowTree, item, upgradeEffect;
    public static GameObject[] maps, towers, enemies, spells;

    /// <summary>
    /// Every material uses the same "Standard" shader, so only its name tells one material from
    /// another.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// Makes mono clips at 44100 samples per second, so the sample count is the length in seconds
    /// times 44100. For example, 30 seconds gives 1,323,000 samples. The cast drops any fraction of
    /// a sample.
    /// </summary>
    static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    static Sprite Icon(string name)
    {
        // A blank 16 by 16 texture. The sprite covers all of it, with its pivot at the lower left
        // corner.
        var sprite = Sprite.Create(new Texture2D(16, 16), new Rect(0, 0, 16, 16), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    // An object with its components, at a local position under parent.
    static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] types)
    {
        var g = new GameObject(name, types);
        // With a null parent the object stays at the scene root, where its local position is also
        // its world position.
        if (parent != null) g.transform.SetParent(parent);
        g.transform.localPosition = position;
        return g;
    }

    static GameObject Model(string name, Mesh mesh, Material[] materials, params Type[] types)
    {
        // MeshFilter and MeshRenderer are added after the caller's types, and the model is
        // parented under prefabs. Model therefore only works after MakePrefabs has set that field.
        var g = Obj(name, prefabs, Vector3.zero, types.Concat(new[] { typeof(MeshFilter), typeof(MeshRenderer) }).ToArray());
        g.GetComponent<MeshFilter>().sharedMesh = mesh;
        g.GetComponent<MeshRenderer>().sharedMaterials = materials;
        return g;
    }

    public static void MakePrefabs()
    {
        // The holder is inactive and kept across scene loads. The templates under it stay inactive
        // and are not removed when LoadScene replaces the scene.
        var holder = new GameObject("Prefabs");
        holder.SetActive(false);
        Object.DontDestroyOnLoad(holder);
        prefabs = holder.transform;

        grass = Mat("Grass");
        path = Mat("Path");
        snowGrass = Mat("SnowGrass");
        preview = Mat("Preview");
        blocked = Mat("PreviewBlocked");
        tile = new Mesh { name = "Tile" };
        larger = Icon("Larger");
        smaller = Icon("Smaller");
        equal = Icon("Equal");
        music = new[] { Clip("Calm", 30), Clip("Breeze", 45) };
        battleMusic = Clip("Battle", 60);
        // One-second clips named after the sounds. The tower sound names set in MakeTower
        // ("Arrow", "Ice" and "Mortar") are among them, and TestingScene registers each clip under
        // its own name.
        sounds = new[] { "Building", "Upgrade", "Spell", "Arrow", "Ice", "Mortar" }.Select(n => Clip(n, 1)).ToArray();

        tree = Model("Tree", new Mesh { name = "Tree" }, new[] { Mat("Leaves") });
        snowTree = Model("SnowTree", new Mesh { name = "SnowTree" }, new[] { Mat("SnowLeaves") });
        // Each corner is a grid cell from 0 to 9 on each axis, turned into a position by Cell. The
        // first corner is the start and the last is the end point.
        maps = new[] { MakeMap("Meadow", (0, 8), (6, 8), (6, 3), (2, 3), (2, 0)), MakeMap("Canyon", (0, 2), (4, 2), (4, 7), (9, 7)) };
        // The arguments are speed, health, damage and coins, in that order. The Goblin is faster
        // with 30 health; the Knight is slower with 120.
        enemies = new[] { MakeEnemy("Goblin", 180, 30, 5, 3), MakeEnemy("Knight", 120, 120, 20, 8) };
        upgradeEffect = Effect("UpgradeEffect", 1.5f);

        // The mortar fires a MortarProjectile that carries its own explosion effect. The other two
        // towers fire plain Projectile templates.
        var shell = Obj("Shell", prefabs, Vector3.zero, typeof(MortarProjectile));
        shell.GetComponent<MortarProjectile>().explosionPrefab = Effect("Explosion", 1);
        // Each tower gets three levels. Level takes damage, range, speed, upgrade cost and model
        // name. Every tower's last level has an upgrade cost of 0.
        towers = new[]
        {
            MakeTower("ArrowTower", "Arrow Tower", 50, "Arrow", Obj("Arrow", prefabs, Vector3.zero, typeof(Projectile)), 10,
                Level(10, 4, 1, 40, "ArrowTower1"), Level(15, 4.5f, 0.8f, 80, "ArrowTower2"), Level(25, 5, 0.6f, 0, "ArrowTower3")),
            MakeTower("IceTower", "Ice Tower", 80, "Ice", Obj("IceShard", prefabs, Vector3.zero, typeof(Projectile)), 8,
                Level(5, 3.5f, 1.5f, 60, "IceTower1"), Level(8, 4, 1.2f, 100, "IceTower2"), Level(12, 4.5f, 1, 0, "IceTower3")),
            MakeTower("MortarTower", "Mortar", 120, "Mortar", shell, 6,
                Level(30, 5, 3, 100, "MortarTower1"), Level(45, 5.5f, 2.5f, 150, "MortarTower2"), Level(70, 6, 2, 0, "MortarTower3")),
        };
        // The settings below find the towers by index, so the array must stay in the order built
        // above: arrow, ice, mortar.
        var arrow = towers[0].GetComponent<Tower>();
        arrow.unitLookAtTarget = true;
        var ice = towers[1].GetComponent<Tower>();
        ice.freeze = true;
        ice.attackStrongestTarget = true;
        towers[2].GetComponent<Tower>().rotateTowardsTarget = true;

        // Prices are looked up by each spell type's integer value, so every SpellType value must
        // lie between 0 and 4.
        int[] prices = { 40, 60, 50, 70, 90 };
        spells = Enum.GetValues<Spell.SpellType>().Select(type =>
        {
            // Each spell type gets its own template with a Rigidbody and a box collider half a
            // unit on each side.
            var g = Obj(type + "Spell", prefabs, Vector3.zero, typeof(Rigidbody), typeof(BoxCollider), typeof(Spell));
            g.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
            var spell = g.GetComponent<Spell>();
            spell.type = type;
            spell.price = prices[(int)type];
            spell.range = 3;
            spell.particlePrefab = Effect(type + "Particles", 2);
            return g;
        }).ToArray();

        // The list item is a 220 by 30 row. The name label sits at x -50, the price at 40, and a
        // 50-wide Build button at 85, which spans 60 to 110 and so ends at the row's right edge.
        item = UI("BuildingItem", prefabs, 0, 0, 220, 30, typeof(BuildingItem));
        var buildingItem = item.GetComponent<BuildingItem>();
        buildingItem.nameText = Label("ItemName", item.transform, "", -50, 0);
        buildingItem.priceText = Label("ItemPrice", item.transform, "", 40, 0);
        buildingItem.placeButton = Btn("Build", item.transform, "Build", 85, 0, 50);
    }

    /// <summary>
    /// Maps a grid cell to the centre of its 2 by 2 tile, so cells 0 to 9 become -9 to 9 and the
    /// grid covers -10 to 10. For example, cell (0, 8) lands at (-9, 0, 7).
    /// </summary>
    static Vector3 Cell((int x, int z) c) => new Vector3(2 * c.x - 9, 0, 2 * c.z - 9);

    // A 10 by 10 grid of 2 by 2 tiles; the path runs through the corners. Enemies start on the first
    // and walk to the others, the waypoints.
    static GameObject MakeMap(string name, params (int x, int z)[] corners)
    {
        var map = Obj(name, prefabs, Vector3.zero, typeof(Map));
        var onPath = new HashSet<(int, int)>();
        for (int i = 1; i < corners.Length; i++)
            for (var c = corners[i - 1]; onPath.Add(c) && c != corners[i];)
                c = (c.x + Math.Sign(corners[i].x - c.x), c.z + Math.Sign(corners[i].z - c.z));
        for (int x = 0; x < 10; x++)
            for (int z = 0; z < 10; z++)
            {
                // Cells in onPath become Ground tiles with the path material; all other cells
                // become Surface tiles with grass.
                bool ground = onPath.Contains((x, z));
                var t = Obj($"Tile_{x}_{z}", map.transform, Cell((x, z)), typeof(Tile), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer));
                t.layer = LayerMask.NameToLayer(ground ? "Ground" : "Surface");
                // The collider is a 2 by 0.1 by 2 slab centred 0.05 below the tile, so its top
                // face sits exactly at the tile's height.
                t.GetComponent<BoxCollider>().center = new Vector3(0, -0.05f, 0);
                t.GetComponent<BoxCollider>().size = new Vector3(2, 0.1f, 2);
                t.GetComponent<MeshFilter>().sharedMesh = tile;
                t.GetComponent<MeshRenderer>().sharedMaterial = ground ? path : grass;
            }
        var m = map.GetComponent<Map>();
        // The waypoints are every corner after the first, in order, so the last corner is both the
        // final waypoint and the end point. The Select index numbers them Waypoint_0, Waypoint_1
        // and so on.
        m.movementWaypoints = corners.Skip(1).Select((c, i) => Obj("Waypoint_" + i, map.transform, Cell(c))).ToArray();
        m.startPos = Obj("Start", map.transform, Cell(corners[0]));
        m.endPos = Obj("EndPoint", map.transform, Cell(corners[^1]), typeof(BoxCollider), typeof(EndPoint));
        var box = m.endPos.GetComponent<BoxCollider>();
        box.isTrigger = true;
        // The trigger is a 2-unit cube raised by one unit, so it fills the end tile from height 0
        // to 2.
        box.center = Vector3.up;
        box.size = Vector3.one * 2;
        return map;
    }

    static GameObject MakeEnemy(string name, float speed, float health, int damage, int coins)
    {
        var g = Obj(name, prefabs, Vector3.zero, typeof(AI), typeof(Rigidbody), typeof(Animator), typeof(HealthComponent), typeof(BoxCollider));
        var ai = g.GetComponent<AI>();
        ai.speed = speed;
        ai.damage = damage;
        ai.coins = coins;
        // Enemies have no gravity and a drag of 120 on their Rigidbody.
        g.GetComponent<Rigidbody>().useGravity = false;
        g.GetComponent<Rigidbody>().drag = 120;
        g.GetComponent<HealthComponent>().maxHealth = health;
        // The enemy's trigger box is 0.6 by 0.6 and, being 1 tall around a centre 0.6 up, spans
        // 0.1 to 1.1 above the enemy's origin.
        var box = g.GetComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0, 0.6f, 0);
        box.size = new Vector3(0.6f, 1, 0.6f);
        return g;
    }

    static GameObject Effect(string name, float seconds)
    {
        var g = Obj(name, prefabs, Vector3.zero, typeof(ParticleSystemDestroyer));
        g.GetComponent<ParticleSystemDestroyer>().destroyTime = seconds;
        return g;
    }

    /// <summary>
    /// Each level gets a new mesh and two new materials named after its model, so no two levels
    /// share art objects. For example, "ArrowTower2" gives "ArrowTower2Roof" and "ArrowTower2Wall".
    /// </summary>
    static TowerStats Level(float damage, float range, float speed, int upgradeCost, string model) => new TowerStats
    {
        damage = damage, range = range, speed = speed, upgradeCost = upgradeCost,
        model = new Mesh { name = model }, materials = new[] { Mat(model + "Roof"), Mat(model + "Wall") },
    };

    static GameObject MakeTower(string name, string displayName, int cost, string sound, GameObject projectile, float projectileSpeed, params TowerStats[] levels)
    {
        // The template shows level 0's mesh and materials, while levelData keeps all three levels.
        var g = Model(name, levels[0].model, levels[0].materials, typeof(Tower));
        var t = g.GetComponent<Tower>();
        t.levelData = levels;
        t.buildingCost = cost;
        t.displayName = displayName;
        t.soundName = sound;
        t.volume = 0.5f;
        t.range = 20;
        // The unit template is an empty object. The two spawn points are children of the tower,
        // 1.5 and 2 units up, so they move with every copy of it.
        t.unitPrefab = Obj(name + "Unit", prefabs, Vector3.zero);
        t.unitSpawnPos = Obj("UnitSpawn", g.transform, new Vector3(0, 1.5f, 0));
        t.projectileSpawnPos = Obj("ProjectileSpawn", g.transform, new Vector3(0, 2, 0));
        t.projectile = projectile;
        t.projectileSpeed = projectileSpeed;
        return g;
    }

    // ---- UI ----

    static GameObject UI(string name, Transform parent, float x, float y, float width, float height, params Type[] types)
    {
        // RectTransform goes first so the object's transform is a RectTransform, which the cast on
        // the next line needs. x and y become the local position, with z at 0.
        var g = Obj(name, parent, new Vector3(x, y), types.Prepend(typeof(RectTransform)).ToArray());
        ((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
        return g;
    }

    static Text Label(string name, Transform parent, string text, float x = 0, float y = 0)
    {
        // Labels are 160 by 30 and sit at the parent's centre unless x and y are given.
        var label = UI(name, parent, x, y, 160, 30, typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, string text, float x, float y, float width = 160)
    {
        var g = UI(name, parent, x, y, width, 30, typeof(Button));
        // The caption is a child Text named "Label". TestingScene finds it through
        // GetComponentInChildren for the next-round button.
        Label("Label", g.transform, text);
        return g.GetComponent<Button>();
    }

    static Dropdown Choice(string name, Transform parent, float y, int value, params string[] options)
    {
        var dropdown = UI(name, parent, 0, y, 200, 30, typeof(Dropdown)).GetComponent<Dropdown>();
        // Options are set before value because value is an index into them; for example, 2 in the
        // difficulty list means "Normal".
        dropdown.options = options.Select(o => new Dropdown.OptionData(o)).ToList();
        dropdown.value = value;
        return dropdown;
    }

    static void Tip(Component target, string text, TextTooltip.TooltipPosition position, float width = 0)
    {
        // The tooltip component goes on the target's own object, and a width of 0 is passed
        // through unchanged.
        var tip = target.gameObject.AddComponent<TextTooltip>();
        tip.text = text;
        tip.position = position;
        tip.width = width;
    }

    // The canvas's centre sits at the screen's centre; its last child, the tooltip, is drawn on top.
    static Transform Canvas() => UI("Canvas", null, Screen.width / 2, Screen.height / 2, Screen.width, Screen.height, typeof(Canvas)).transform;

    static void Tooltip(Transform canvas)
    {
        // Both scenes call this only after every other child has been added to the canvas, which
        // keeps the tooltip last.
        var g = UI("Tooltip", canvas, 0, 0, 250, 200, typeof(Image), typeof(Tooltip));
        g.GetComponent<Tooltip>().childText = Label("TooltipText", g.transform, "");
    }

    static void Common()
    {
        // Both scenes get these three objects. The terrain generator gets 20 trees, one green tree
        // template, one snowy tree template and the snow grass material.
        Obj("EventSystem", null, Vector3.zero, typeof(EventSystem));
        var terrain = Obj("RandomTerrainGenerator", null, Vector3.zero, typeof(RandomTerrainGenerator)).GetComponent<RandomTerrainGenerator>();
        terrain.treeAmount = 20;
        terrain.trees = new[] { tree };
        terrain.snowTrees = new[] { snowTree };
        terrain.snowGrass = snowGrass;
        Obj("ScreenshotController", null, Vector3.zero, typeof(ScreenshotController));
    }

    // ---- the scenes ----

    public static void MainMenu()
    {
        // The menu camera sits 9 up and 14 back, pitched 35 degrees down toward the origin.
        Obj("Main Camera", null, new Vector3(0, 9, -14), typeof(Camera)).transform.rotation = Quaternion.Euler(35, 0, 0);
        Common();
        // A 40 by 40 ground on the Surface layer. Its collider is 0.2 thick around y -1, so its
        // top is at -0.9.
        var ground = Obj("MenuBackground", null, new Vector3(0, -1, 0), typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(MenuEnvironmentCreator));
        ground.layer = LayerMask.NameToLayer("Surface");
        ground.GetComponent<BoxCollider>().size = new Vector3(40, 0.2f, 40);
        ground.GetComponent<MeshFilter>().sharedMesh = tile;
        ground.GetComponent<MeshRenderer>().sharedMaterial = grass;
        var ambient = Obj("AmbientMusic", null, Vector3.zero, typeof(AudioSource), typeof(AmbientMusic)).GetComponent<AmbientMusic>();
        ambient.audioClips = music;
        // Only TestingScene is tied to a fixed clip, the battle music; the two calm clips form the
        // general list.
        ambient.fixedSceneMusic = new[] { new AmbientMusic.FixedSceneMusic { sceneName = "TestingScene", clip = battleMusic } };

        var canvas = Canvas();
        var play = UI("PlayPanel", canvas, 100, 0, 400, 320, typeof(PlayPanel));
        var settings = UI("SettingsPanel", canvas, 100, 0, 400, 320);
        var credits = UI("CreditsPanel", canvas, 100, 0, 400, 320);
        // Each tuple holds the button's object name, its caption and the panel its SetActiveButton
        // controls. The buttons form a column at x -500, going down from y 100 in steps of 50
        // (100, 50, 0), and Exit continues it at -50.
        var menu = new[] { ("PlayMenu", "Play", play), ("SettingsMenu", "Settings", settings), ("CreditsMenu", "Credits", credits) }
            .Select((m, i) =>
            {
                var b = Btn(m.Item1, canvas, m.Item2, -500, 100 - 50 * i);
                b.gameObject.AddComponent<SetActiveButton>().panel = m.Item3;
                return b;
            }).ToArray();
        var exit = Btn("Exit", canvas, "Exit", -500, -50);
        exit.gameObject.AddComponent<ExitButton>();

        var panel = play.GetComponent<PlayPanel>();
        panel.mapPrefabs = maps;
        panel.previousMapButton = Btn("PreviousMap", play.transform, "<", -150, 120, 40);
        panel.nextMapButton = Btn("NextMap", play.transform, ">", 150, 120, 40);
        // The dropdown defaults are the Green biome, Normal difficulty and 100 starting coins.
        panel.biomeDropdown = Choice("Biome", play.transform, 60, 0, "Green", "Snow");
        panel.difficultyDropdown = Choice("Difficulty", play.transform, 20, 2, "Very easy", "Easy", "Normal", "Hard", "Very hard");
        panel.startCoinsDropdown = Choice("StartCoins", play.transform, -20, 0, "100", "200", "500");
        panel.playButton = Btn("Play", play.transform, "Play", 0, -120);

        // Two volume sliders at y 100 and 50, saved under "musicVolume" and "effectsVolume". Each
        // shows its value as a percent in a label 150 to its right.
        foreach (var (name, y) in new[] { ("Music", 100), ("Effects", 50) })
        {
            var slider = UI(name, settings.transform, 0, y, 200, 20, typeof(Slider), typeof(FloatPlayerPrefsSlider), typeof(SliderValueToText));
            slider.GetComponent<Slider>().value = 1;
            var prefs = slider.GetComponent<FloatPlayerPrefsSlider>();
            // The same key serves as both the PlayerPrefs name and the settings variable name.
            prefs.playerPrefsValue = prefs.settingsVariableName = name.ToLower() + "Volume";
            var toText = slider.GetComponent<SliderValueToText>();
            toText.displayText = Label(name + "Value", settings.transform, "", 150, y);
            toText.modifyToPercent = true;
        }
        UI("Quality", settings.transform, 0, 0, 200, 30, typeof(Dropdown), typeof(QualitySettingsDropdown));

        Label("Thanks", credits.transform, "Thanks for playing", 0, 60);
        Btn("Website", credits.transform, "Website", 0, 0).gameObject.AddComponent<URLButton>().url = "https://example.org/credits";
        // The play and credits panels start hidden, while the settings panel stays shown.
        play.SetActive(false);
        credits.SetActive(false);

        Tip(menu[0], "Pick a map and start a battle", TextTooltip.TooltipPosition.Right);
        Tip(menu[1], "Volumes and quality", TextTooltip.TooltipPosition.Top);
        Tip(menu[2], "Who made this game", TextTooltip.TooltipPosition.Left);
        Tip(exit, "Leave the game", TextTooltip.TooltipPosition.Down);
        // Only the next-map tip gets a width (300); the previous-map tip, also in the free
        // position, keeps 0.
        Tip(panel.nextMapButton, "Show the next map", TextTooltip.TooltipPosition.Free, 300);
        Tip(panel.previousMapButton, "Show the previous map", TextTooltip.TooltipPosition.Free);
        Tooltip(canvas);
    }

    public static void TestingScene()
    {
        // The battle camera sits 18 up and 10 back. Its preview materials are the two made in
        // MakePrefabs.
        var camera = Obj("Main Camera", null, new Vector3(0, 18, -10), typeof(Camera), typeof(CameraController), typeof(FlyCamera));
        camera.GetComponent<CameraController>().previewMaterial = preview;
        camera.GetComponent<CameraController>().previewBlockedMaterial = blocked;
        camera.GetComponent<FlyCamera>().rotY = -60;
        Common();
        Obj("UnitManager", null, Vector3.zero, typeof(UnitManager));
        // Goblins have difficulty 1 and may appear from wave 0. Knights have difficulty 4 and may
        // appear from wave 3.
        Obj("WaveCreator", null, Vector3.zero, typeof(WaveCreator)).GetComponent<WaveCreator>().enemies = new[]
        {
            new EnemyData { prefab = enemies[0], difficulty = 1, firstPossibleWave = 0 },
            new EnemyData { prefab = enemies[1], difficulty = 4, firstPossibleWave = 3 },
        };
        // One entry per clip, each keyed by the clip's name.
        Obj("SoundManager", null, Vector3.zero, typeof(SoundManager)).GetComponent<SoundManager>().data =
            sounds.Select(c => new SoundManager.AudioData { name = c.name, clip = c }).ToArray();

        var canvas = Canvas();
        var hud = canvas.gameObject.AddComponent<HUD>();
        hud.healthText = Label("Health", canvas, "100/100", -560, 330);
        hud.coinsText = Label("Coins", canvas, "", -400, 330);
        hud.nextRoundButton = Btn("NextRound", canvas, "Next round", 540, -320);
        // The next-round label is the caption that Btn put inside the button.
        hud.nextRoundText = hud.nextRoundButton.GetComponentInChildren<Text>();
        hud.buildingPanelButton = Btn("Buildings", canvas, "Buildings", -540, -320);

        // The scroll view's content is a 240 by 400 child. Its list gets one entry per tower
        // template, named by the tower's display name, with item as the row template.
        var list = UI("BuildingPanel", canvas, -500, 0, 240, 400, typeof(ScrollRect), typeof(BuildingListView));
        list.GetComponent<ScrollRect>().content = (RectTransform)UI("Content", list.transform, 0, 0, 240, 400).transform;
        list.GetComponent<BuildingListView>().itemPrefab = item;
        list.GetComponent<BuildingListView>().buildings =
            towers.Select(t => new BuildingData { name = t.GetComponent<Tower>().displayName, prefab = t }).ToArray();
        hud.buildingPanel = list;

        hud.upgradePanel = MakeUpgradePanel(canvas);
        hud.upgradeParticleSystem = upgradeEffect;
        // Pairs each spell template's type with its index. Button i sits at x 200 + 70 i, so the
        // 60-wide buttons leave 10 between them: 200, 270, 340 and on.
        foreach (var (type, i) in spells.Select((s, i) => (s.GetComponent<Spell>().type, i)))
        {
            var button = UI(type.ToString(), canvas, 200 + 70 * i, -320, 60, 30, typeof(Button), typeof(SpellButton));
            button.GetComponent<SpellButton>().prefab = spells[i];
            Label("Price", button.transform, "");
        }
        hud.messageSystemPanel = UI("MessagePanel", canvas, 0, 250, 600, 40);
        hud.messageSystemText = Label("Message", hud.messageSystemPanel.transform, "");
        hud.nextRoundPanel = UI("RoundPanel", canvas, 0, 150, 400, 60);
        // The round text sits inside a banner carrying an Animation, which in turn sits inside the
        // round panel.
        hud.nextRoundPanelText = Label("RoundText", UI("RoundBanner", hud.nextRoundPanel.transform, 0, 0, 400, 60, typeof(Animation)).transform, "");
        hud.endGamePanel = UI("EndPanel", canvas, 0, 0, 400, 200);
        Label("GameOver", hud.endGamePanel.transform, "Game over");
        hud.backToMenuPanel = UI("BackToMenuPanel", canvas, 0, 0, 300, 150);
        // The button loads MainMenu by name, which Program registers in Setup.
        Btn("BackToMenu", hud.backToMenuPanel.transform, "Back to menu", 0, 0).gameObject.AddComponent<SceneLoadButton>().sceneName = "MainMenu";

        Tip(hud.nextRoundButton, "Send the next round of enemies", TextTooltip.TooltipPosition.Top);
        Tip(hud.buildingPanelButton, "Build towers", TextTooltip.TooltipPosition.Right);
        Tooltip(canvas);
    }

    static UpgradePanel MakeUpgradePanel(Transform canvas)
    {
        // A 300 by 220 panel: the tower name and a delete button along the top, three compare
        // rows, then the price and upgrade button at the bottom.
        var panel = UI("UpgradePanel", canvas, 0, 0, 300, 220, typeof(UpgradePanel)).GetComponent<UpgradePanel>();
        panel.objectText = Label("TowerName", panel.transform, "", -40, 90);
        panel.deleteButton = Btn("Delete", panel.transform, "Delete", 110, 90, 60);
        panel.panels = new[] { "Damage", "Range", "Speed" }.Select((stat, i) =>
        {
            // The Damage, Range and Speed rows sit at y 50, 10 and -30. Each row shows the current
            // and next values with a bar under each, and an icon that takes one of the three
            // sprites.
            var row = UI(stat + "Row", panel.transform, 0, 50 - 40 * i, 280, 36, typeof(UpgradeComparePanel)).GetComponent<UpgradeComparePanel>();
            row.compareValueText = Label("Stat", row.transform, "", -110, 0);
            row.value1Text = Label("Current", row.transform, "", -50, 0);
            row.value2Text = Label("Next", row.transform, "", 50, 0);
            row.value1Progressbar = UI("CurrentBar", row.transform, -50, -12, 80, 6, typeof(Image)).GetComponent<Image>();
            row.value2Progressbar = UI("NextBar", row.transform, 50, -12, 80, 6, typeof(Image)).GetComponent<Image>();
            row.compareIcon = UI("Icon", row.transform, 120, 0, 20, 20, typeof(Image)).GetComponent<Image>();
            row.largerSprite = larger;
            row.smallerSprite = smaller;
            row.equalSprite = equal;
            return row;
        }).ToArray();
        panel.priceText = Label("UpgradePrice", panel.transform, "", -60, -80);
        panel.upgradeButton = Btn("Upgrade", panel.transform, "Upgrade", 60, -80, 100);
        return panel;
    }
}
