using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using DefineBuddy;
using UnityEngine;
using Xunit;

/// <summary>
/// The social sign-in and the store, through the game's callers, on the plugin stand-ins: nobody can
/// sign in to Facebook and the store answers unpaid.
/// </summary>
[Collection("Engine")]
public class StoreAndSocialTests
{
    private static void Reset()
    {
        EngineHost.Reset();
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
    }

    private static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    /// <summary>A local address where nothing listens, so every request fails at once.</summary>
    private static string ClosedUrl()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return "http://127.0.0.1:" + port + "/";
    }

    [Fact]
    public void FacebookLoginAtServerLoginEndsInItsErrorPathAndTheLoginGoesOn()
    {
        Reset();
        SNSMng sns = new GameObject("SNSMng").AddComponent<SNSMng>();
        PlayerPrefs.SetInt("ToyRaceUsingFaceBook", 1);
        DefineNetwork.m_bOuterLoginResult = false;
        DefineNetwork.m_urlServer = ClosedUrl();
        DefineNetwork.m_bErrorConnection = false;
        bool done = false;

        sns.StartCoroutine(Then(DefineNetwork.RequestLoginMessage("racer", "pw"), () => done = true));

        // The sign-in wait ends; the login request then fails over its retries and the coroutine ends.
        Assert.True(EngineHost.RunUntil(() => done, 2000));
        Assert.True(DefineNetwork.m_bOuterLoginResult);
        Assert.True(sns.initiated);
        Assert.True(string.IsNullOrEmpty(sns.userId));
        Assert.True(DefineNetwork.m_bErrorConnection);
    }

    [Fact]
    public void PurchaseThroughTheShopEndsUnpaidAndGrantsNothing()
    {
        Reset();
        new GameObject("DataTableManager").AddComponent<DataTableManager>();
        // Both are made once per process; an earlier test's reset destroys them.
        if (INABSListener._instance == null)
        {
            INABSListener._instance = new GameObject("INABSListener").AddComponent<INABSListener>();
        }
        if (InAppAndroidMng.Instance == null)
        {
            InAppAndroidMng.Instance = new GameObject("InAppAndroidMng").AddComponent<InAppAndroidMng>();
        }
        comGetInApp shop = new GameObject("Shop").AddComponent<comGetInApp>();
        shop.camUIDialog = new GameObject("UICamera").AddComponent<UICamera>();
        shop.fsmShopDialog = new GameObject("ShopDialog").AddComponent<PlayMakerFSM>();
        shop.fsmAdReward = new GameObject("AdReward").AddComponent<PlayMakerFSM>();
        shop.goBtMainWatchAd = new GameObject("WatchAd");
        DefineNetwork.m_bServerMode = false;
        DefineNetwork.m_hearts = 5;
        EngineHost.RunFrames(2);

        shop.StartCoroutine("BuyItem", 70001);
        Assert.True(DefineNetwork.m_bCheckConnecting);

        Assert.True(EngineHost.RunUntil(() => !DefineNetwork.m_bCheckConnecting, 10));
        Assert.Equal(InAppAndroidMng.PurchaseState.Fail, InAppAndroidMng.Instance.GetStatePurchase());
        Assert.Equal(5, DefineNetwork.m_hearts);
        Assert.Empty(PlayerPrefsX.GetStringArray("ToyRaceReceipts"));
        // The dialog takes touches again.
        Assert.Equal(1 << LayerMask.NameToLayer("UI_Dialog"), shop.camUIDialog.eventReceiverMask.value);
    }
}
