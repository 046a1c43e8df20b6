// Stand-in for the ad service: each call is logged with its arguments.
using UnityEngine;

public static class AdsManager
{
    public static void ShowAds(int sequenceID, bool enableAd, AdTypes adType, Scenes scene) =>
        Debug.Log($"Ads: ShowAds({sequenceID}, {enableAd}, {adType}, {scene})");
    public static void ShowBanner(int sequenceID) => Debug.Log($"Ads: ShowBanner({sequenceID})");
    public static void ShowIcon() => Debug.Log("Ads: ShowIcon()");
    public static void DestroyIcon() => Debug.Log("Ads: DestroyIcon()");
    public static void ShowNativeAd(int sequenceID) => Debug.Log($"Ads: ShowNativeAd({sequenceID})");
    public static void ShowRavenNativeAd() => Debug.Log("Ads: ShowRavenNativeAd()");
    public static void HideRavenNativeAd() => Debug.Log("Ads: HideRavenNativeAd()");
    public static void ShowAdvertisement(int sequenceID, string scene) => Debug.Log($"Ads: ShowAdvertisement({sequenceID}, {scene})");
    public static void SceneLoadEvent(string scene) => Debug.Log($"Ads: SceneLoadEvent({scene})");
}
