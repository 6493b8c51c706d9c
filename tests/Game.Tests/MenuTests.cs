using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Harness
{
    public MenuTests() => Start("MainMenu");

    [Fact]
    public void MenuButtonsOpenOnePanelAtATime()
    {
        Type("click PlayMenu");
        Assert.True(Named("PlayPanel").activeSelf);
        Assert.False(Named("SettingsPanel").activeSelf);
        Type("click PlayMenu");
        Assert.False(Named("PlayPanel").activeSelf);
        Type("click CreditsMenu");
        Named("CreditsMenu").SetActive(false);
        Assert.False(Named("CreditsPanel").activeSelf);
    }
}
