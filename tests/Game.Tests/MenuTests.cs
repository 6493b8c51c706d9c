/*
 * Drives the main menu scene through typed clicks, slides, choices, hovers and keys, then checks
 * panels, the map preview, what the play button passes into the battle, stored settings, tooltips,
 * music and screenshots. Each test gets a fresh harness, which clears player prefs and reruns
 * setup before the constructor loads MainMenu. Preview reads the play panel's current map so tests
 * can follow it as it is rebuilt. Checks find scene objects by name through the harness and read
 * printed lines from its captured output.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class MenuTests : Harness
{
    /// <summary>
    /// xUnit builds a new instance per test, so every test starts on a freshly loaded main menu.
    /// </summary>
    public MenuTests() => Start("MainMenu");

    static GameObject Preview() => Find<PlayPanel>().currentMap;

    [Fact]
    public void MenuButtonsOpenOnePanelAtATime()
    {
        // The first click opens the play panel and a second click on the same button closes it,
        // while other panels stay shut.
        Type("click PlayMenu");
        Assert.True(Named("PlayPanel").activeSelf);
        Assert.False(Named("SettingsPanel").activeSelf);
        Type("click PlayMenu");
        Assert.False(Named("PlayPanel").activeSelf);
        Type("click CreditsMenu");
        Assert.True(Named("CreditsPanel").activeSelf);
        // Deactivating the credits button closes its panel too, so the panel follows its button's
        // active state.
        Named("CreditsMenu").SetActive(false);
        Assert.False(Named("CreditsPanel").activeSelf);
    }

    [Fact]
    public void MapButtonsWrapAroundAndRebuildTheSpinningPreview()
    {
        Type("click PlayMenu", "wait 0.1");
        var first = Preview();
        Assert.Equal("Meadow(Clone)", first.name);
        // From the first map the previous button wraps to Canyon, and the old preview is already
        // destroyed.
        Type("click PreviousMap");
        Assert.Equal("Canyon(Clone)", Preview().name);
        Assert.True(first == null);
        // Biome 1 followed by next wraps back to Meadow, rebuilt with that biome's trees.
        Type("choose Biome 1", "click NextMap", "wait 1");
        Assert.Equal("Meadow(Clone)", Preview().name);
        // Only one map exists, so rebuilding leaves no older preview behind.
        Assert.Single(Object.FindObjectsOfType<Map>());
        Assert.Equal(0.75f, Preview().transform.localScale.x);
        // After the one second wait the preview has turned about 5 degrees around y.
        Assert.InRange(Preview().transform.rotation.eulerAngles.y, 4.9f, 5.2f);
        var trees = Preview().GetComponentsInChildren<MeshFilter>().Where(f => f.name.Contains("Tree")).ToList();
        Assert.NotEmpty(trees);
        Assert.All(trees, t => Assert.Equal("SnowTree(Clone)", t.name));
    }

    /// <summary>
    /// Choice index to value: difficulty 0, 1, 3 and 4 give 0.5, 0.75, 1.5 and 2; start coins 0, 1
    /// and 2 give 100, 200 and 500.
    /// </summary>
    [Theory]
    [InlineData(0, 0.5f, 0, 100)]
    [InlineData(1, 0.75f, 1, 200)]
    [InlineData(3, 1.5f, 2, 500)]
    [InlineData(4, 2f, 2, 500)]
    public void PlayCarriesTheChoicesIntoTheBattle(int difficulty, float expectedDifficulty, int coins, int expectedCoins)
    {
        Type("click PlayMenu", "click NextMap", "choose Biome 1", $"choose Difficulty {difficulty}", $"choose StartCoins {coins}", "click Play", "wait 0.1");
        // Next from Meadow picks maps[1], which loads as Canyon in the battle.
        Assert.Equal((Scenes.maps[1], 1, expectedDifficulty, expectedCoins), (BattleData.mapPrefab, BattleData.biome, BattleData.difficulty, BattleData.startCoins));
        Assert.Equal("Canyon(Clone)", Find<Map>().name);
        // Biome 1 swaps the tile material to SnowGrass and the trees to SnowTree.
        Assert.Equal("SnowGrass", Named("Tile_5_5").GetComponent<Renderer>().sharedMaterial.name);
        Assert.Contains(Find<Map>().gameObject.GetComponentsInChildren<Transform>(), t => t.name == "SnowTree(Clone)");
        Assert.Equal(expectedCoins.ToString(), TextOf("Coins"));
    }

    [Fact]
    public void SettingsAreStoredShownInPercentAndRestoredOnTheNextStart()
    {
        Type("slide Music 0.456", "slide Effects 0.2", "choose Quality 1");
        Assert.Equal(0.456f, Settings.musicVolume);
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("effectsVolume"));
        // 0.456 is shown as 45.6 percent, rounded to 46%.
        Assert.Equal("46%", TextOf("MusicValue"));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        var quality = Named("Quality").GetComponent<Dropdown>();
        // The dropdown options list the engine's quality level names in order.
        Assert.Equal(QualitySettings.names, quality.options.Select(o => o.text));

        // Restarting without clearing prefs: music volume is forced to 1, so 0.456 can only come
        // back from the stored prefs.
        Player.Reset();
        Settings.musicVolume = 1;
        Program.Setup();
        Start("MainMenu");
        Assert.Equal(0.456f, Settings.musicVolume);
        Assert.Equal(0.456f, Named("Music").GetComponent<Slider>().value);
        Assert.Equal(1, Named("Quality").GetComponent<Dropdown>().value);
    }

    [Fact]
    public void SliderTextRoundsToTwoDecimalsWithoutPercent()
    {
        Named("Music").GetComponent<SliderValueToText>().modifyToPercent = false;
        Type("slide Music 0.456");
        // Without percent the value is rounded to two decimals, so 0.456 shows as 0.46.
        Assert.Equal("0.46", TextOf("MusicValue"));
    }

    [Fact]
    public void ExitEndsTheProgramAndTheWebsiteButtonOpensItsAddress()
    {
        Assert.Contains("open URL: https://example.org/credits", Run("click CreditsMenu", "click Website"));
        // click Exit returns false and sets quit.
        Assert.False(Player.Command("click Exit"));
        Assert.True(Player.quit);
    }

    [Fact]
    public void TooltipsShowBesideTheirObjectOrAtTheMouseAndHideOnLeave()
    {
        var tip = (RectTransform)Find<Tooltip>().transform;
        var target = (RectTransform)Named("PlayMenu").transform;
        Type("hover PlayMenu");
        Assert.Equal("Pick a map and start a battle", TextOf("TooltipText"));
        // Beside its object, the centres are half the tip width plus half the target width apart,
        // so the tip's left edge meets the target's right edge at the same height.
        Assert.Equal(target.localPosition.x + (tip.sizeDelta.x + target.sizeDelta.x) / 2, tip.localPosition.x);
        Assert.Equal(target.localPosition.y, tip.localPosition.y);
        Type("leave PlayMenu");
        Assert.False(Named("TooltipText").activeSelf);

        Type("hover Exit");
        // For Exit the tip goes below, its centre half of the tip height plus 30 under the
        // button's centre.
        Assert.Equal(Named("Exit").transform.localPosition.y - (tip.sizeDelta.y + 30) / 2, tip.localPosition.y);
        // NextMap's tooltip follows the mouse; at screen (1280, 0) the expected centre lies half
        // the tip's size inside (640, -360), keeping it on screen.
        Type("leave Exit", "click PlayMenu", "hover NextMap", "mouse 1280 0");
        Assert.Equal(640 - tip.sizeDelta.x / 2, tip.localPosition.x);
        Assert.Equal(-360 + tip.sizeDelta.y / 2, tip.localPosition.y);
    }

    [Fact]
    public void TooltipWidthFollowsTheTextWithinTheCustomWidth()
    {
        var tooltip = Find<Tooltip>();
        var size = ((RectTransform)tooltip.transform).sizeDelta;
        string wide = new string('x', 60), middling = new string('x', 32);
        tooltip.setText(wide);
        // Sixty and thirty-two characters both reach the default limit of 250.
        Assert.Equal(250, ((RectTransform)tooltip.transform).sizeDelta.x);
        tooltip.setText(middling);
        Assert.Equal(250, ((RectTransform)tooltip.transform).sizeDelta.x);
        tooltip.setCustomWidth(300);
        tooltip.setText(wide);
        Assert.Equal(300, ((RectTransform)tooltip.transform).sizeDelta.x);
        // A custom width of 300 replaces the limit, yet short text still shrinks the tip to 35.
        tooltip.setText("short");
        Assert.Equal(35, ((RectTransform)tooltip.transform).sizeDelta.x);
        // A negative custom width falls back to the default 250.
        tooltip.setCustomWidth(-5);
        tooltip.setText(middling);
        Assert.Equal(250, ((RectTransform)tooltip.transform).sizeDelta.x);
    }

    [Fact]
    public void MusicPlaysInTurnSkipsOnF3FollowsTheVolumeAndStaysSingle()
    {
        var music = Find<AmbientMusic>().GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        // Splitting on the marker gives two parts, so exactly one new track started in the 46 s.
        Assert.Equal(2, Run("wait 46").Split("sound: ").Length);
        Assert.Contains("sound: ", Run("key F3"));
        Type("slide Music 0.3");
        Assert.Equal(0.3f, music.volume);

        // Clearing the first fixed scene clip leaves the battle with no track: no sound is printed
        // and the music stops.
        Find<AmbientMusic>().fixedSceneMusic[0].clip = null;
        BattleData.mapPrefab = Scenes.maps[0];
        Assert.DoesNotContain("sound: ", Run("click PlayMenu", "click Play", "wait 0.1"));
        Assert.False(music.isPlaying);
        Type("key Escape", "click BackToMenu", "wait 0.1");
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // Returning to the menu must not add a second music object, counted by component and by
        // name.
        Assert.Single(Object.FindObjectsOfType<AmbientMusic>());
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "AmbientMusic");
    }

    [Fact]
    public void F4WritesAScreenshotWithTheCursorHidden()
    {
        string printed = Run("key F4", "wait 0.1");
        // The file name is the word after the screenshot marker.
        string file = printed.Split("screenshot: ")[1].Split(' ')[0];
        Assert.Matches(@"^Screenshot_\d+\.png$", file);
        Assert.Contains("(cursor hidden)", printed);
        // The cursor is hidden only while capturing and is visible again afterwards.
        Assert.True(Cursor.visible);
        // The written file starts with the expected image header bytes and is then removed.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        File.Delete(file);
    }
}
