/*
 * Drives whole battles through the player's typed commands and checks what follows. Each test
 * starts a battle with a set number of coins, then types commands such as click, point, key, hold,
 * axis and wait. It then reads back game objects, HUD texts, the static coin count and the lines
 * printed by Run, where sounds show up as "sound: ..." lines. Waits advance the fixed 1/60 s
 * clock, so timings and positions come out the same on every run. Order matters within a command
 * list: point picks the tile that a following key Mouse0 acts on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class BattleTests : Harness
{
    HUD hud => HUD.instance;

    /// <summary>
    /// Material names of a tower's renderer, which tell a preview (Preview, PreviewBlocked) from a
    /// built tower, whose materials are named after its type and level.
    /// </summary>
    static string[] Materials(Component c) => c.GetComponent<MeshRenderer>().sharedMaterials.Select(m => m.name).ToArray();

    [Fact]
    public void TheBuildingListPreviewsAndPlacesATower()
    {
        Battle(coins: 100);
        Type("click Buildings", "wait 0.1");
        Assert.Equal(new[] { "Arrow Tower", "50", "Ice Tower", "80", "Mortar", "120" },
            Object.FindObjectsOfType<BuildingItem>().SelectMany(i => new[] { i.nameText.text, i.priceText.text }));
        Type("click Build 1", "point Tile_5_5");
        var tower = Find<Tower>();
        Assert.False(Named("BuildingPanel").activeSelf);
        // The preview follows the pointed tile and sits 0.05 above it.
        Assert.Equal(At("Tile_5_5") + new Vector3(0, 0.05f, 0), tower.transform.position);
        Assert.Equal(new[] { "Preview", "Preview" }, Materials(tower));

        // Clicking places the tower. The Arrow Tower takes 50 of the 100 coins, its level 1
        // materials replace the preview ones, and the tile's trees are hidden.
        Assert.Contains("sound: Building", Run("key Mouse0"));
        var tile = Named("Tile_5_5").GetComponent<Tile>();
        Assert.Same(tower, tile.tower);
        Assert.Equal(50, Coins.coins);
        Assert.Equal(new[] { "ArrowTower1Roof", "ArrowTower1Wall" }, Materials(tower));
        Assert.All(tile.trees, t => Assert.False(t.activeSelf));
    }

    [Fact]
    public void BlockedPlacesAreRefusedWithAMessageAndEscapeCancelsThePreview()
    {
        Battle(coins: 100);
        Build(1, "Tile_5_5");
        Type("click Buildings", "click Build 1", "point Tile_5_5");
        // Index 1 is taken as the new preview, shown blocked because Tile_5_5 already holds the
        // built tower.
        Assert.Equal(new[] { "PreviewBlocked", "PreviewBlocked" }, Materials(Object.FindObjectsOfType<Tower>()[1]));
        Type("key Mouse0");
        Assert.Equal("There is already a tower at this place!", TextOf("Message"));
        // The built tower left 50 coins, short of the Mortar's 120, so this placement is refused
        // for money instead.
        Type("click Buildings", "click Build 3", "point Tile_5_6", "key Mouse0");
        Assert.Equal("You don't have enough coins to build this!", TextOf("Message"));
        // Escape drops the preview without opening the back-to-menu panel, leaving one tower and
        // the coins untouched.
        Type("key Escape");
        Assert.Single(Object.FindObjectsOfType<Tower>());
        Assert.False(hud.backToMenuPanel.activeSelf);
        Assert.Equal(50, Coins.coins);
    }

    [Fact]
    public void ARoundSpawnsItsWaveAlongThePathAndPaysTheBonusWhenCleared()
    {
        Battle(coins: 100);
        Type("click NextRound");
        // While a round runs, both buttons are disabled, and a further click is reported rather
        // than acted on.
        Assert.Equal("Round in progress", hud.nextRoundText.text);
        Assert.False(hud.nextRoundButton.interactable || hud.buildingPanelButton.interactable);
        Assert.Equal("Round 1 started", hud.nextRoundPanelText.text);
        Assert.Equal("NextRound is not interactable", Run("click NextRound").Trim());
        // The round panel hides after about two seconds. Four seconds later, three spawned objects
        // stand on the path, whose lines run along x = 3 or z = 7.
        Type("wait 2.1");
        Assert.False(hud.nextRoundPanel.activeSelf);
        Type("wait 4");
        var wave = Object.FindObjectsOfType<AI>();
        Assert.Equal(3, wave.Length);
        Assert.All(wave, e => Assert.True(Mathf.Abs(e.transform.position.x - 3) < 0.1f || Mathf.Abs(e.transform.position.z - 7) < 0.1f));
        // After 14 more seconds the wave is gone, and the round 1 bonus of 2 has taken the coins
        // from 100 to 102.
        Type("wait 14");
        Assert.Empty(Object.FindObjectsOfType<AI>());
        Assert.Equal("Next round", hud.nextRoundText.text);
        Assert.True(hud.nextRoundButton.interactable && hud.buildingPanelButton.interactable);
        Assert.Equal(102, Coins.coins);
    }

    [Fact]
    public void WavesSpendTheirPointsOnEnemiesAllowedSoFarOrFallBackToTheFirst()
    {
        Battle();
        var creator = WaveCreator.instance;
        float Cost(SpawnData s) => creator.enemies.First(e => e.prefab == s.prefab).difficulty;
        var early = creator.getWave(2, 2);
        Assert.Equal(11, early.Length);
        Assert.All(early, s => Assert.Same(Scenes.enemies[0], s.prefab));
        // For getWave(8, 1) the points come to 8^1.05 × 2.5 ≈ 22.19. Enemies are added until their
        // difficulties reach that sum, so the total is at least 22.19 while the total before the
        // last one stays below it.
        var late = creator.getWave(8, 1);
        float points = Mathf.Pow(8, 1.05f) * 2.5f, spent = late.Sum(Cost);
        Assert.True(spent >= points && spent - Cost(late.Last()) < points);
        Assert.All(late, s => Assert.InRange(s.waitTime, 0.1f, 5));
        // At difficulty 3 the first enemy costs more than the 2.5 points that the same formula
        // gives round 1, yet the wave is still exactly one of it.
        creator.enemies[0].difficulty = 3;
        Assert.Same(Scenes.enemies[0], creator.getWave(1, 1).Single().prefab);
    }

    [Fact]
    public void TheRoundBonusIsTwiceTheRoundNumber()
    {
        Battle(coins: 0);
        // Round 5 pays 2 × 5 = 10 coins.
        hud.roundFinished(5);
        Assert.Equal(10, Coins.coins);
    }

    [Fact]
    public void ATowerShootsTheEnemyInRangeDeadAndIsPaid()
    {
        Battle(coins: 50);
        // Building leaves 0 of the 50 coins, so the 3 seen later is the kill reward alone.
        var tower = Build(1, "Tile_5_5");
        var goblin = Spawn(0, new Vector3(3, 0, 5), new Vector3(3, 0, -9));
        Assert.Contains("sound: Arrow", Run("wait 0.5"));
        Assert.Same(goblin.GetComponent<HealthComponent>(), tower.target);
        Assert.InRange(Named("ArrowTowerUnit(Clone)").transform.rotation.eulerAngles.y, 1, 179);
        Type("wait 4");
        Assert.True(goblin == null);
        Assert.Equal(3, Coins.coins);
        // Two 100-point hits pay a single reward of 3, taking the coins from 3 to 6 rather than 9.
        var hit = Spawn(0, new Vector3(20, 0, 20)).GetComponent<HealthComponent>();
        hit.addDamage(100);
        hit.addDamage(100);
        Assert.Equal(6, Coins.coins);
    }

    [Fact]
    public void TowersTakeTheNearestOrTheStrongestAndKeepItWhileInRange()
    {
        Battle(coins: 1000);
        var arrow = Build(1, "Tile_5_5");
        var ice = Build(2, "Tile_5_4");
        // The arrow tower takes the nearest enemy; the ice tower takes the one from enemy index 1.
        var near = Spawn(0, new Vector3(2, 0, 1));
        var strong = Spawn(1, new Vector3(3, 0, -1));
        Type("wait 0.05");
        Assert.Same(near.GetComponent<HealthComponent>(), arrow.target);
        Assert.Same(strong.GetComponent<HealthComponent>(), ice.target);
        // A closer newcomer does not take over the arrow tower's target. Only moving the old
        // target far out of range, to (20, 0, 20), makes the tower switch.
        var nearer = Spawn(0, new Vector3(1.5f, 0, 1));
        Type("wait 0.05");
        Assert.Same(near.GetComponent<HealthComponent>(), arrow.target);
        near.transform.position = new Vector3(20, 0, 20);
        Type("wait 0.05");
        Assert.Same(nearer.GetComponent<HealthComponent>(), arrow.target);
    }

    [Fact]
    public void FreezeShotsStopAnEnemyAndMortarShellsHurtAllAround()
    {
        Battle(coins: 1000);
        Build(2, "Tile_5_5");
        var walker = Spawn(1, new Vector3(3, 0, 3), new Vector3(3, 0, -9));
        // A freeze shot leaves a stop timer of 0.5 to 2 s and disables the animator, and over the
        // next 0.5 s the enemy moves at most 0.2.
        Type("wait 1");
        Assert.InRange(walker.deactivatedTimer, 0.5f, 2);
        Assert.False(walker.GetComponent<Animator>().enabled);
        var stop = walker.transform.position;
        Type("wait 0.5");
        Assert.InRange(Vector3.Distance(stop, walker.transform.position), 0, 0.2f);

        Build(3, "Tile_0_0");
        // Both enemies, 0.5 apart, end at 90 health, so one shell hurts both. The mortar ends
        // pitched to an x angle of 270 and turned away from its starting y.
        var a = Spawn(1, new Vector3(-7, 0, -5));
        var b = Spawn(1, new Vector3(-7.5f, 0, -5));
        var rotation = Named("MortarTower(Clone)").transform.rotation.eulerAngles;
        Type("wait 3");
        Assert.Equal((90f, 90f), (Health(a), Health(b)));
        Assert.Equal(270, Named("MortarTower(Clone)").transform.rotation.eulerAngles.x, 1);
        Assert.NotEqual(rotation.y, Named("MortarTower(Clone)").transform.rotation.eulerAngles.y);
    }

    [Fact]
    public void AnEnemyAtTheEndHurtsTheBaseAndDefeatReturnsToTheMenu()
    {
        // The map is changed before Battle so that the battle's end point starts with 5 health.
        // One goblin reaching it takes all 5, the end panel opens, and 3 s later the main menu
        // loads.
        Scenes.maps[0].GetComponentsInChildren<EndPoint>(true)[0].maxHealth = 5;
        Battle();
        var end = Find<EndPoint>().transform.position;
        var goblin = Spawn(0, end + new Vector3(0, 0, 3), end);
        Type("wait 1.5");
        Assert.True(goblin == null);
        Assert.Equal("0/5", TextOf("Health"));
        Assert.True(hud.endGamePanel.activeSelf);
        Type("wait 3");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheUpgradePanelUpgradesAndRemovesTheTowerOnItsTile()
    {
        Battle(coins: 100);
        var tower = Build(1, "Tile_5_5");
        Type("key Mouse0", "wait 0.05");
        Assert.Equal("Arrow Tower(Level 1/3)", TextOf("TowerName"));
        Assert.Equal(("Damage:", "10", "15", "40"), (TextOf("Stat"), TextOf("Current"), TextOf("Next"), TextOf("UpgradePrice")));
        var panel = (RectTransform)hud.upgradePanel.transform;
        // The panel sits 150 to the right of the tower's screen position, compared to 2 decimal
        // places.
        Assert.Equal(Camera.main.WorldToScreenPoint(tower.transform.position).x + 150, panel.anchoredPosition.x, 2);

        // Upgrading costs 40 of the 50 coins left after building. The remaining 10 is too little
        // for level 3, and with 1000 coins the next upgrade succeeds while one past level 3 is
        // refused.
        Assert.Contains("sound: Upgrade", Run("click Upgrade"));
        Assert.Equal(10, Coins.coins);
        Assert.Equal("Arrow Tower(Level 2/3)", TextOf("TowerName"));
        Assert.Equal(15, tower.currentLevelData.damage);
        Assert.Equal("ArrowTower2", tower.GetComponent<MeshFilter>().sharedMesh.name);
        Assert.Equal(new[] { "ArrowTower2Roof", "ArrowTower2Wall" }, Materials(tower));
        Assert.True(Named("UpgradeEffect(Clone)").activeSelf);
        Type("click Upgrade");
        Assert.Equal("You don't have enough money to pay for this", TextOf("Message"));
        Coins.coins = 1000;
        Type("click Upgrade", "click Upgrade");
        Assert.Equal("This tower can't be upgraded!", TextOf("Message"));
        Assert.Equal("Arrow Tower(Level 3/3)", TextOf("TowerName"));

        // Clicking a tile without a tower closes the panel. Reopening it on the tower and choosing
        // Delete empties the tile and the unit manager's tower list.
        Type("point Tile_0_0", "key Mouse0");
        Assert.False(hud.upgradePanel.gameObject.activeSelf);
        Type("point Tile_5_5", "key Mouse0", "click Delete");
        Assert.True(Named("Tile_5_5").GetComponent<Tile>().tower == null);
        Assert.Empty(UnitManager.instance.Towers);
        Assert.False(hud.upgradePanel.gameObject.activeSelf);
    }

    [Fact]
    public void UpgradeRowsFillTowardTheLastLevelWithAnIconForTheChange()
    {
        Battle();
        Build(1, "Tile_5_5");
        Type("key Mouse0");
        var rows = Object.FindObjectsOfType<UpgradeComparePanel>();
        // Damage 10 going to 15 fills the bars to 0.4 and 0.6 with the Larger icon.
        Assert.Equal((0.4f, 0.6f, "Larger"), (rows[0].value1Progressbar.fillAmount, rows[0].value2Progressbar.fillAmount, rows[0].compareIcon.sprite.name));
        Assert.Equal((0.6f, 0.75f, "Smaller"), (rows[2].value1Progressbar.fillAmount, rows[2].value2Progressbar.fillAmount, rows[2].compareIcon.sprite.name));
        // Equal current and next values of 2 against a top of 4 fill both bars to half and show
        // the Equal icon.
        rows[0].CompareUpgradeValues(new UpgradePanel.CompareValue("Damage:", "2", "2", 2, 2, 4));
        Assert.Equal((0.5f, 0.5f, "Equal"), (rows[0].value1Progressbar.fillAmount, rows[0].value2Progressbar.fillAmount, rows[0].compareIcon.sprite.name));
    }

    [Fact]
    public void ASpellIsBoughtDroppedAndHurtsWithoutPayingCoins()
    {
        Battle(coins: 50);
        // The Fire spell costs 60. With 50 coins it is refused, and with 100 coins placing it
        // leaves 40.
        Assert.Equal("60", Named("Fire").GetComponentInChildren<Text>().text);
        Type("click Fire");
        Assert.Equal("You don't have enough coins to buy this spell", TextOf("Message"));
        Coins.coins = 100;
        var goblin = Spawn(0, At("Tile_6_6"));
        Type("click Fire");
        Assert.Equal("Click somewhere on the ground to drop a spell", TextOf("Message"));
        Type("point Tile_6_6", "key Mouse0");
        Assert.Equal(40, Coins.coins);
        Assert.False(Named("MessagePanel").activeSelf);
        // The spell kills the goblin, yet the coins stay at 40, unlike a tower kill, which pays 3.
        // Four seconds later the spell and its particle objects are gone.
        Assert.Contains("sound: Spell", Run("wait 1.5"));
        Assert.True(goblin == null);
        Assert.Equal(40, Coins.coins);
        Type("wait 4");
        Assert.Empty(Object.FindObjectsOfType<Spell>());
        Assert.Empty(Object.FindObjectsOfType<ParticleSystemDestroyer>());
    }

    [Fact]
    public void IceFreezesPoisonWearsDownAndSpeedDoublesTheTowersForAWhile()
    {
        Battle(coins: 1000);
        var tower = Build(1, "Tile_0_0");
        var frozen = Spawn(1, At("Tile_9_9"));
        var poisoned = Spawn(1, At("Tile_9_0"));
        Type("click Ice", "point Tile_9_9", "key Mouse0", "click Poison", "point Tile_9_0", "key Mouse0", "click Speed", "point Tile_0_9", "key Mouse0", "wait 1.5");
        // After 1.5 s the frozen enemy still has 4.5 to 5 s of stop left, and the tower runs at
        // double speed. Six seconds later poison has worn the other enemy down to about 70 health,
        // and after 4 s more the speed is back to 1.
        Assert.InRange(frozen.deactivatedTimer, 4.5f, 5);
        Assert.Equal(2, tower.speedMultiplier);
        Type("wait 6");
        Assert.InRange(Health(poisoned), 69.9f, 70.1f);
        Type("wait 4");
        Assert.Equal(1, tower.speedMultiplier);
    }

    [Fact]
    public void EscapeCancelsAChoiceOrTogglesTheBackToMenuPanel()
    {
        Battle();
        // Escape right after choosing a spell cancels the choice, so the following ground click
        // drops nothing and opens no panel. Only later Escapes toggle the back-to-menu panel.
        Type("click Ice", "key Escape", "point Tile_5_5", "key Mouse0");
        Assert.False(hud.backToMenuPanel.activeSelf || Named("MessagePanel").activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Spell>());
        Type("key Escape");
        Assert.True(hud.backToMenuPanel.activeSelf);
        Type("key Escape");
        Assert.False(hud.backToMenuPanel.activeSelf);
        Type("key Escape", "click BackToMenu", "wait 0.1");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheFlyCameraTurnsWithTheMiddleButtonAndMovesWithTheAxes()
    {
        Battle();
        var camera = Find<FlyCamera>();
        // Holding the middle button for 1 s turns the camera: Mouse X at 1 gives 90 degrees. Mouse
        // Y ends at exactly 90, even though its input is a hundred times larger.
        Type("axis Mouse X 1", "axis Mouse Y 100", "hold Mouse2 1");
        Assert.Equal(90, camera.rotX, 0.01f);
        Assert.Equal(90, camera.rotY);
        Assert.Equal(90, camera.transform.rotation.eulerAngles.y, 1);
        // One second at Horizontal 1 moves 10 units. Holding LeftShift makes that 50 and
        // LeftControl 5, each within 0.3.
        foreach (var (keys, distance) in new[] { ("", 10f), ("LeftShift", 50f), ("LeftControl", 5f) })
        {
            var from = camera.transform.position;
            Type("axis Horizontal 1", keys == "" ? "wait 1" : $"hold {keys} 1", "axis Horizontal 0");
            Assert.Equal(distance, Vector3.Distance(from, camera.transform.position), 0.3f);
        }
        var start = camera.transform.position;
        // Holding Q for a second moves the camera 5 units, and Y brings it back to where it
        // started.
        Type("hold Q 1");
        Assert.Equal(5, Vector3.Distance(start, camera.transform.position), 0.3f);
        Type("hold Y 1");
        Assert.Equal(0, Vector3.Distance(start, camera.transform.position), 0.3f);
    }
}
