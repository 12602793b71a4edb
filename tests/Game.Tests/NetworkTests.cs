using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BuddyRunPacket.Response;
using DefineBuddy;
using UnityEngine;
using Xunit;

/// <summary>
/// DefineNetwork's request coroutines, run by the engine stand-in against the game server stand-in
/// (stubs/GameServer) on a free port of 127.0.0.1.
/// </summary>
[Collection("Engine")]
public class NetworkTests
{
    /// <summary>
    /// Empty behaviour whose only use is to host request coroutines.
    /// </summary>
    public class NetRunner : MonoBehaviour
    {
    }

    private static void Run(IEnumerator request, int maxFrames)
    {
        bool done = false;
        NetRunner runner = new GameObject("net").AddComponent<NetRunner>();
        runner.StartCoroutine(Then(request, () => done = true));
        Assert.True(EngineHost.RunUntil(() => done, maxFrames));
    }

    private static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    private static GameServer Reset()
    {
        EngineHost.Reset();
        // Invariant culture keeps decimals such as 35.5 formatted and parsed with a point on any
        // machine.
        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        GameServer server = new GameServer(port);
        server.Start();
        DefineNetwork.m_urlServer = "http://127.0.0.1:" + port + "/";
        DefineNetwork.m_bEncrypt = true;
        DefineNetwork.m_ukey = string.Empty;
        DefineNetwork.m_coins = 0;
        DefineNetwork.m_hearts = 0;
        // These flags are static and would carry over from the previous test.
        DefineNetwork.m_bInvalidNickName = false;
        DefineNetwork.m_bMaintenance = false;
        DefineNetwork.m_bErrorConnection = false;
        return server;
    }

    // A fresh device: no stored key.
    private static void Login(string nick)
    {
        PlayerPrefs.DeleteKey("ToyRaceMyKey");
        DefineNetwork.m_ukey = string.Empty;
        Run(DefineNetwork.RequestLoginMessage(nick, "pw"), 100);
    }

    [Fact]
    public void Login_NewPlayerGetsAnAccountAndTheNextLoginSendsTheStoredKey()
    {
        using (Reset())
        {
            Login("racer");
            string ukey = DefineNetwork.m_ukey;

            Assert.NotEqual(string.Empty, ukey);
            Assert.Equal("racer", DefineNetwork.m_userID);
            Assert.Equal(1000, DefineNetwork.m_hearts);
            Assert.Equal(10000, DefineNetwork.m_selCharacterID);
            Assert.Equal(50002, DefineNetwork.m_SelCharacterPart3);
            // The UKey is kept for the next login, encrypted under the device identifier.
            Assert.Equal(ukey, AESENC.AES.AESDecrypt128(PlayerPrefs.GetString("ToyRaceMyKey"), SystemInfo.deviceUniqueIdentifier));

            // The next login names no nickname the server knows, but the stored key.
            Run(DefineNetwork.RequestLoginMessage("someone", "pw"), 100);
            bool connected = false;
            // Only an accepted key gets the server time, so connected shows the session works.
            Run(DefineNetwork.RequestGetServerTime(r => connected = true, () => { }), 100);

            Assert.Equal(ukey, DefineNetwork.m_ukey);
            Assert.Equal("racer", DefineNetwork.m_userID);
            Assert.True(connected);
        }
    }

    [Fact]
    public void Login_TakenOrBadNickNameSetsTheFlagOnly()
    {
        using (Reset())
        {
            Login("racer");
            // Differs from the taken name only by case and is still refused, without a connection
            // error.
            Login("RACER");

            Assert.True(DefineNetwork.m_bInvalidNickName);
            Assert.Equal(string.Empty, DefineNetwork.m_ukey);
            Assert.False(DefineNetwork.m_bErrorConnection);

            DefineNetwork.m_bInvalidNickName = false;
            // A name with a space is refused as well.
            Login("bad name");
            Assert.True(DefineNetwork.m_bInvalidNickName);
        }
    }

    [Fact]
    public void Login_MaintenanceGivesTheServersText()
    {
        using (GameServer server = Reset())
        {
            server.maintenance = "Back at noon";

            Login("racer");

            Assert.True(DefineNetwork.m_bMaintenance);
            Assert.Equal("Back at noon", DefineNetwork.m_strMaintenance);
            Assert.Equal(string.Empty, DefineNetwork.m_ukey);
        }
    }

    [Fact]
    public void Login_NoServerRetriesFiveTimesThenFlagsTheConnection()
    {
        using (Reset())
        {
            // No server listens on this port, so every attempt fails.
            DefineNetwork.m_urlServer = "http://127.0.0.1:9/";

            Run(DefineNetwork.RequestLoginMessage("racer", "pw"), 2000);

            Assert.True(DefineNetwork.m_bErrorConnection);
            Assert.Equal(string.Empty, DefineNetwork.m_ukey);
            // Five waits of m_fSecRetryConnection (2 s) lie between the six attempts.
            Assert.True(Time.time >= 10f);
        }
    }

    [Fact]
    public void Login_AServerThatAnswersTheLastRetryLogsIn()
    {
        using (GameServer server = Reset())
        {
            string url = DefineNetwork.m_urlServer;
            DefineNetwork.m_urlServer = "http://127.0.0.1:9/";
            bool done = false;
            new GameObject("net").AddComponent<NetRunner>().StartCoroutine(Then(DefineNetwork.RequestLoginMessage("racer", "pw"), () => done = true));
            // The fifth failure's wait ends at about 10 s; the sixth attempt reaches the server.
            Assert.True(EngineHost.RunUntil(() => Time.time >= 9f, 2000));
            // The URL is restored before the last attempt, which is then expected to log in.
            DefineNetwork.m_urlServer = url;
            Assert.True(EngineHost.RunUntil(() => done, 2000));

            Assert.False(DefineNetwork.m_bErrorConnection);
            Assert.NotEqual(string.Empty, DefineNetwork.m_ukey);
        }
    }

    // One race of the logged-in player on stage 60000, finished first with a replay.
    private static void Race(byte[] replay)
    {
        DefineNetwork.m_listStageRecordData.Clear();
        DefineNetwork.m_listStageRecordData.Add(new CStageData { id = 60000 });
        Run(DefineNetwork.RequestRaceStartMessage("60000"), 100);
        // The race end is sent in server mode, which is turned off again so that later requests
        // run offline as before.
        DefineNetwork.m_bServerMode = true;
        Run(DefineNetwork.RequestRaceEndMessage(0, 60000, 120, replay, 1, new[] { 1, 0, 1 }, 35.5f, 35.5f, null, DefineNetwork.GetStageLaptimeFloatToInt(35.5f)), 100);
        DefineNetwork.m_bServerMode = false;
    }

    [Fact]
    public void Race_EndKeepsTheReplayAndTheNextPlayersStartRacesAgainstIt()
    {
        using (Reset())
        {
            // The tables are loaded before the races.
            new GameObject("DataTableManager").AddComponent<DataTableManager>();
            Login("first");
            Race(new byte[] { 7, 8, 9 });

            Assert.True(DefineNetwork.m_bRaceEnded);
            // Coins started at 0, so 120 is exactly the reward passed to the race end.
            Assert.Equal(120, DefineNetwork.m_coins);
            Assert.True(DefineNetwork.m_raceEndScore > 0);
            // The first player raced alone, so there are no other players.
            Assert.Empty(DefineNetwork.m_listPlayerInfo);

            Login("second");
            Race(null);

            Assert.Equal(60000, DefineNetwork.m_mapID);
            OtherUserData other = Assert.Single(DefineNetwork.m_listPlayerInfo);
            Assert.Equal("first", other.NickName);
            // The second start brings the first player's stored replay, unchanged.
            Assert.Equal(new byte[] { 7, 8, 9 }, other.ReplayData);
        }
    }
}
