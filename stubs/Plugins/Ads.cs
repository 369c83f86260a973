// Stand-in for the game's ad plug-ins (AdController, AdManager, AdMediator): no ad is ever shown; an interstitial is
// reported finished at once to its caller's OnAdComplete_ callback, a rewarded video as watched to the end
// (OnCompletedRewardVideo).
// The callbacks go to every script that has them (each belongs to one caller: menu, GameManager).
using UnityEngine;

public static class AdController
{
    public static void showAds() { }
}

public class AdManager
{
    static AdManager s_instance;
    static AdManager() { Engine.Resetting += () => s_instance = null; }
    public static AdManager instance => s_instance ??= new AdManager();

    public bool showAds = true;

    /// <summary>No video to show: the caller hears at once that it was watched to the end.</summary>
    public void showRewardedVideo(string placement) => Engine.SendToAll("OnCompletedRewardVideo");
    public void showBannerAd() { }
    public void hideBannerAd() { }
    public void AdMobHideBanner() { }
}

public static class AdMediator
{
    public static void showInterstitial() => Engine.SendToAll("OnAdComplete_gamemanager");
    public static void showInterstitialExit() => Engine.SendToAll("OnAdComplete_gamemanagerExit");
    public static void showInterstitialExit(GameObject caller, string callback) => caller.SendMessage("OnAdComplete_" + callback);
}
