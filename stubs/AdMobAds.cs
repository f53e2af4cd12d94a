// Stand-in for the ad service: banners and videos are printed instead of shown, and a rewarded video counts
// as watched, so its reward message goes back to the object that asked for it.
using UnityEngine;

public class AdMobAds
{
    public static AdMobAds AdMobRef = new AdMobAds();

    public void RequestBanner() => Debug.Log("Ad: banner at the bottom");
    public void HideBannerBottom() => Debug.Log("Ad: bottom banner hidden");
    public void RequestBannerRectangle() => Debug.Log("Ad: rectangle banner in the centre");
    public void HideBannerCentre() => Debug.Log("Ad: centre banner hidden");

    public void ShowRewardedVideo(GameObject receiver, string rewardMessage)
    {
        Debug.Log("Ad: rewarded video for " + rewardMessage);
        receiver.SendMessage(rewardMessage);
    }
}
