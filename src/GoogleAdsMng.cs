using UnityEngine;
using System.Collections;

/// <summary>
/// The game's wrapper of the Google Mobile Ads banner and interstitial. The ad service is outside
/// the project, so no ad is ever shown: the banner calls do nothing and an interstitial counts as
/// closed at once.
/// </summary>
public class GoogleAdsMng : SingletonMonoBehaviour<GoogleAdsMng>
{
    public delegate void InterstitialClosedDelegate();

    /// <summary>
    /// Set by the menu while the banner is only hidden (not released) behind a dialog.
    /// </summary>
    public bool bOnlyHide = false;

    protected override void Awake()
    {
        base.Awake();

        // Kept across scenes, as the menu and the race's retry button use it.
        DontDestroyOnLoad(gameObject);
    }

    public void AdShow()
    {
    }

    public void AdHide()
    {
    }

    /// <summary>
    /// The callback runs when the interstitial is closed; with no ad it runs at once.
    /// </summary>
    public void ShowInterstitial(InterstitialClosedDelegate closed)
    {
        closed();
    }
}
