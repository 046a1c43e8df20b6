/*
 * Checks the level selection scene: each test builds it with Engine.Load, advances frames itself,
 * and then reads the level buttons under LevelsPanel, the parent of the HighlightState marker, the
 * info text and the scene that a click leads to.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelSelectionTests : GameTest
{
    static Button[] LevelButtons() => Get<Transform>("LevelsPanel").GetComponentsInChildren<Button>();

    static void LoadLevelSelection()
    {
        Engine.Load("LevelSelection");
        // Load only wakes the scripts; this first Frame runs their Start before anything is read.
        Engine.Frame();
    }

    [Fact]
    public void LevelsAreNumberedLockedPastPlayableAndFollowTheChoice()
    {
        LoadLevelSelection();
        var buttons = LevelButtons();
        Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), buttons.Select(b => b.gameObject.name));
        Assert.Equal("5", buttons[4].GetComponentInChildren<Text>().text);
        Assert.All(buttons.Take(10), b => Assert.True(b.interactable));
        // The last two of the twelve buttons, levels 11 and 12, are neither clickable nor show
        // their number.
        Assert.All(buttons.Skip(10), b => Assert.False(b.interactable || b.GetComponentInChildren<Text>().enabled));
        Assert.Equal("1", Find("HighlightState").transform.parent.gameObject.name);

        Run("click 3");
        Assert.Equal(3, GameManager.Instance.CurrentLevel);
        Assert.Equal("3", Find("HighlightState").transform.parent.gameObject.name);
        Assert.Equal("Level 3: stay on the platform", TextOf("InfoText"));

        Run("click Next");
        Assert.Equal(Scenes.GamePlay, GameManager.Instance.NextSceneToLoad);
        Until(() => Engine.Scene == "LoadingScreen");
    }

    [Fact]
    public void WithLevelInfoOffAndNoInfoTheLevelsStillWork()
    {
        Engine.Load("LevelSelection");
        // Set comes between Load and the first Frame so that Start already sees the changed
        // fields.
        GameScenes.Set(Get<GDK_LevelSelection>("LevelSelection"), "EnableLevelInfo", false, "LevelInfo", new string[0]);
        Engine.Frame();
        Assert.False(Active("InfoPanel"));
        Run("click 3");
        Assert.Equal("3", Find("HighlightState").transform.parent.gameObject.name);
    }

    [Fact]
    public void BackGoesToTheMainMenu()
    {
        LoadLevelSelection();
        Run("click Back");
        Until(() => Engine.Scene == "MainMenu");
    }

    [Theory]
    [InlineData(3, 3)]
    [InlineData(14, 10)]
    public void WithLockingOnOnlyLevelsUpToTheSavedOneAreOpen(int savedLevel, int openLevels)
    {
        // With 14 saved, past the ten playable levels, only ten open and the choice stops at level
        // 10.
        SaveData.Instance.Level = savedLevel;
        GDKSettings.LockLevels = true;
        // LockLevels is static and would outlive the test, so finally puts it back even if the
        // load throws.
        try { LoadLevelSelection(); }
        finally { GDKSettings.LockLevels = false; }
        var buttons = LevelButtons();
        Assert.Equal(openLevels, GameManager.Instance.CurrentLevel);
        Assert.Equal(openLevels.ToString(), Find("HighlightState").transform.parent.gameObject.name);
        Assert.All(buttons.Take(openLevels), b => Assert.True(b.interactable || b.gameObject.name == openLevels.ToString()));
        Assert.All(buttons.Skip(openLevels), b => Assert.False(b.interactable));
    }
}
