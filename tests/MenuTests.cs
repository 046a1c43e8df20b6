/*
 * Drives the main menu through GameTest's text commands (type, click, key, wait) and checks active
 * objects, texts, scenes and the lines written to Log. Most tests call Named first to get past the
 * username prompt, and two restart the game on the same SaveFolder to see what the save kept.
 */
using System.IO;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void NameIsAskedOnFirstStartSavedAndThereOnNextStart()
    {
        // Before any name is given, the username prompt must be up.
        Assert.True(Active("UsernameInput"));
        // The second type command carries no text, so Save must be disabled once the field is
        // empty again after holding A.
        Run("type UsernameField A", "type UsernameField");
        Assert.False(Get<Button>("SaveButton").interactable);
        Named("Alice");
        Assert.False(Active("UsernameInput"));
        Assert.Equal("Alice", TextOf("GamerTag"));
        Assert.Equal("Alice", PhotonNetwork.NickName);

        // Restarting on the same SaveFolder shows that the name was read back from the save.
        GameScenes.Start(SaveFolder);
        Assert.False(Active("UsernameInput"));
        Assert.Equal("Alice", TextOf("GamerTag"));
    }

    [Fact]
    public void EditNameShowsTheInputWithoutItsCloseButton()
    {
        Named("Alice");
        Run("click EditName");
        Assert.True(Active("UsernameInput"));
        // Opened for editing, the prompt hides its close button but still shows the current name.
        Assert.False(Active("GamerTagCloseButton"));
        Assert.Equal("Alice", Get<InputField>("UsernameField").text);
    }

    [Fact]
    public void SettingsAndExitScreensOpenAndCloseAndYesQuits()
    {
        Named("Alice");
        Run("click Settings");
        Assert.True(Active("SettingsScreen"));
        Run("click CloseSettings", "click Exit");
        Assert.False(Active("SettingsScreen"));
        Assert.True(Active("ExitScreen"));
        Run("click No");
        Assert.False(Active("ExitScreen"));
        // Escape reopens the exit screen just as the Exit button does.
        Run("key Escape");
        Assert.True(Active("ExitScreen"));
        Run("click Yes");
        Assert.True(Application.HasQuit);
    }

    [Fact]
    public void ShareRateLikeMoreGamesAndPrivacyReachTheDevice()
    {
        Named("Alice");
        // The asserts below search Log for one line per button pressed.
        Run("click Share", "click Rate", "click Like", "click MoreGames", "click Settings", "click Privacy");
        var log = Log.ToString();
        Assert.Contains("Share sheet: Party Game - Google Play Store\nKnock your friends off the platform! " + GDKSettings.RateUsURL, log);
        Assert.Contains("Alert: Share Successfull - Thank you for sharing our game.", log);
        Assert.Contains("Store review requested", log);
        Assert.Contains("OpenURL: " + GDKSettings.FacebookURL, log);
        Assert.Contains("OpenURL: " + GDKSettings.MoreFunURL, log);
        Assert.Contains("Consent dialogue", log);

        // AmazonDevice is static, so finally resets it even if a click throws and keeps it from
        // leaking into other tests; with it set, Share names the Amazon store and Rate opens
        // RateUsURL.
        GDKSettings.AmazonDevice = true;
        try { Run("click CloseSettings", "click Share", "click Rate"); }
        finally { GDKSettings.AmazonDevice = false; }
        Assert.Contains("Party Game - Amazon AppStore", Log.ToString());
        Assert.Contains("OpenURL: " + GDKSettings.RateUsURL, Log.ToString());
    }

    [Fact]
    public void RemoveAdsAndRestoreAreAnsweredUnpaid()
    {
        Named("Alice");
        Run("click Settings", "click RemoveAds", "click Restore");
        // With nothing bought, RemoveAds must report product 0 unpaid and Restore must find
        // nothing.
        Assert.Contains("Billing: product 0 was not paid", Log.ToString());
        Assert.Contains("Billing: nothing to restore", Log.ToString());
        Assert.DoesNotContain("Billing: product 0 was paid", Log.ToString());
    }

    [Fact]
    public void ResetDeletesTheSave()
    {
        Named("Alice");
        Run("click Settings", "click Reset");
        Assert.Null(SaveData.Instance.Username);
        // Reset must clear both the username in memory and every file in SaveFolder, so the next
        // start asks for a name again.
        Assert.Empty(Directory.GetFiles(SaveFolder));
        GameScenes.Start(SaveFolder);
        Assert.True(Active("UsernameInput"));
    }

    [Fact]
    public void SurvivalFadesToTheLoadingScreenWhoseBarFillsBeforeLevelSelection()
    {
        Named("Alice");
        // The fade takes between 0.4 and 0.6 seconds: the mode is set and MainMenu still shows at
        // 0.4, and LoadingScreen is up by 0.6.
        Run("click Survival", "wait 0.4");
        Assert.Equal(GameMode.SurvivalMode, GameManager.Instance.CurrentGameMode);
        Assert.Equal("MainMenu", Engine.Scene);
        Run("wait 0.2");
        Assert.Equal("LoadingScreen", Engine.Scene);
        // fill keeps the last bar value sampled on LoadingScreen, so the bar must reach 0.98
        // before LevelSelection loads.
        float fill = 0;
        Until(() =>
        {
            if (Engine.Scene == "LoadingScreen") fill = Get<Image>("LoadingBar").fillAmount;
            return Engine.Scene == "LevelSelection";
        });
        Assert.True(fill >= 0.98f);
    }

    [Fact]
    public void MenusMusicButtonSoundAndCrossFadeToTheGamesLoop()
    {
        Named("Alice");
        Assert.Contains("Sound: MenusMusic (loop)", Log.ToString());
        Run("click Settings");
        Assert.Contains("Sound: ButtonPressed", Log.ToString());
        Run("click CloseSettings", "click Play", "wait 0.1", "click Survival");
        Until(() => Engine.Scene == "LevelSelection");
        // Menu music keeps playing through LevelSelection and only switches once GamePlay loads.
        Assert.DoesNotContain("GamePlayMusic", Log.ToString());
        Run("click Next");
        Until(() => Engine.Scene == "GamePlay");
        Assert.Contains("Sound: GamePlayMusic (loop)", Log.ToString());
    }
}
