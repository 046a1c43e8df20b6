/*
 * Checks the save round trip and the order of the Fader's queued steps without going through the
 * menu.
 */
using UnityEngine;
using Xunit;

public class RuleTests : GameTest
{
    [Fact]
    public void TheSaveComesBackAndALoadWithNoFileKeepsTheInstance()
    {
        SaveData.Instance = new SaveData { Level = 4, Username = "Zed" };
        GDK_SaveLoad.SaveProgress();
        SaveData.Instance = new SaveData();
        GDK_SaveLoad.LoadProgress();
        Assert.Equal((4, "Zed"), (SaveData.Instance.Level, SaveData.Instance.Username));

        // With no file left, LoadProgress keeps the current instance, so Zed stays.
        GDK_SaveLoad.DeleteProgress();
        GDK_SaveLoad.LoadProgress();
        Assert.Equal("Zed", SaveData.Instance.Username);
    }

    [Fact]
    public void TheFaderRunsItsStepsInTheOrderCalled()
    {
        var cover = (CanvasGroup)Field(Fader.Instance, "Cover");
        // At 0.08 the fade-in is partway through in MainMenu, and by 0.12 the level has loaded
        // under full cover.
        Fader.Instance.FadeIn(0.1f).LoadLevel("LevelSelection").FadeOut(0.1f);
        Run("wait 0.08");
        Assert.Equal("MainMenu", Engine.Scene);
        Assert.InRange(cover.alpha, 0.5f, 0.99f);
        Run("wait 0.04");
        Assert.Equal("LevelSelection", Engine.Scene);
        Assert.Equal(1, cover.alpha);
        // This FadeIn waits behind the pending FadeOut, so alpha first drops near 0 and then
        // climbs back to 1.
        Fader.Instance.FadeIn(0.1f);
        Run("wait 0.12");
        Assert.InRange(cover.alpha, 0, 0.2f);
        Run("wait 0.14");
        Assert.Equal(1, cover.alpha);
    }
}
