/// <summary>
/// The game's settings. The per-scene arrays are indexed by Scenes.
/// </summary>
public static class GDKSettings
{
    public static bool AdvertisementsEnabled = true;
    /// <summary>
    /// Indexed by (int)Scenes in declaration order: MainMenu 0, LevelSelection 1, LoadingScreen 2,
    /// GamePlay 3. So GamePlay gets a Video ad and the others get Interstitial, and each sequence
    /// id equals its scene's index.
    /// </summary>
    public static bool[] SceneAdStatus = { true, true, true, true };
    public static AdTypes[] SceneAdType = { AdTypes.Interstitial, AdTypes.Interstitial, AdTypes.Interstitial, AdTypes.Video };
    public static int[] SceneSequenceID = { 0, 1, 2, 3 };
    /// <summary>
    /// In seconds; GDK_SFXController uses it for each half of a music cross-fade.
    /// </summary>
    public static float FadeDuration = 0.5f;
    public static int PlayableLevels = 10;
    public static bool LockLevels;
    public static bool AmazonDevice;
    public static string RateUsURL = "https://play.google.com/store/apps/details?id=com.example.partygame";
    public static string MoreFunURL = "https://play.google.com/store/apps/developer?id=Example";
    public static string FacebookURL = "https://www.facebook.com/example";

    /// <summary>
    /// These getters index the arrays directly, so a Scenes value cast from an int outside 0 to 3
    /// throws IndexOutOfRangeException.
    /// </summary>
    public static bool GetCurrentSceneAdStatus(Scenes scene) => SceneAdStatus[(int)scene];
    public static AdTypes GetCurrentSceneAdType(Scenes scene) => SceneAdType[(int)scene];
    public static int GetCurrentSceneSequenceID(Scenes scene) => SceneSequenceID[(int)scene];
    public static bool IsAdvertisementsEnabled() => AdvertisementsEnabled;
    public static float GetFadeDuration() => FadeDuration;
    public static int GetPlayableLevels() => PlayableLevels;
    public static bool GetLevelLockStatus() => LockLevels;
    public static bool IsAmazonDevice() => AmazonDevice;
    public static string GetRateUsURL() => RateUsURL;
    public static string GetMoreFunURL() => MoreFunURL;
    public static string GetFacebookURL() => FacebookURL;
}
