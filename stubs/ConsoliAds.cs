// Stand-in for the ConsoliAds ad SDK, which is not rebuilt: it shows no ad and logs each call.
using UnityEngine;

public class ConsoliAds
{
    public static readonly ConsoliAds Instance = new ConsoliAds();

    public void HideBanner() => Debug.Log("ConsoliAds: banner hidden");
    public void LogScreen(string screenName) => Debug.Log("ConsoliAds: screen " + screenName);
    public void ShowInterstitial(int sequence) => Debug.Log("ConsoliAds: interstitial " + sequence);
}
