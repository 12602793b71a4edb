using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DefineBuddy;
using UnityEngine;
using Xunit;

/// <summary>
/// DefineNetwork's request coroutines, run by the engine stand-in against an HTTP responder on
/// 127.0.0.1 that decodes and encodes bodies with HttpEncryptor, as the game server does.
/// </summary>
[Collection("Engine")]
public class NetworkTests
{
    public class NetRunner : MonoBehaviour
    {
    }

    /// <summary>Answers every request with reply(path, decoded body) as (status, plain reply).</summary>
    private sealed class Responder : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Func<string, string, Tuple<int, string>> reply;
        public readonly List<string> paths = new List<string>();
        public readonly List<string> bodies = new List<string>();
        public readonly string url;

        public Responder(Func<string, string, Tuple<int, string>> reply)
        {
            this.reply = reply;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    lock (bodies)
                    {
                        paths.Add(ctx.Request.Url.AbsolutePath);
                        bodies.Add(body);
                    }
                    Tuple<int, string> r = reply(ctx.Request.Url.AbsolutePath, HttpEncryptor.Decoding(body));
                    byte[] bytes = Encoding.UTF8.GetBytes(HttpEncryptor.DataEncoding(r.Item2));
                    ctx.Response.StatusCode = r.Item1;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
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

    private static void Reset(string url)
    {
        EngineHost.Reset();
        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        DefineNetwork.m_urlServer = url;
        DefineNetwork.m_bEncrypt = true;
        DefineNetwork.m_ukey = string.Empty;
        DefineNetwork.m_coins = 0;
        DefineNetwork.m_hearts = 0;
        DefineNetwork.m_bInvalidNickName = false;
        DefineNetwork.m_bErrorConnection = false;
    }

    private const string LoginOk =
        "{\"ReturnCode\":\"0\",\"Ukey\":\"7340021\",\"Skey\":\"s-1\",\"NickName\":\"racer\",\"Money\":1250,\"Heart\":9," +
        "\"Exp\":40,\"IsUsingGameCenter\":false,\"FacebookID\":0,\"OuterAccountType\":0,\"OuterAccountID\":\"\"," +
        "\"LastUpdateCommercialTime\":\"2026-03-01 10:00:00\",\"EquipChar\":{\"CharKey\":10002,\"ItemKey\":[50001,50002,50003]}}";

    [Fact]
    public void Login_SendsEncryptedFieldsAndTakesTheAccount()
    {
        using (Responder server = new Responder((path, body) => Tuple.Create(200, LoginOk)))
        {
            Reset(server.url);

            Run(DefineNetwork.RequestLoginMessage("racer", "pw"), 100);

            Assert.Equal(new[] { "/Login/" }, server.paths.ToArray());
            string body = server.bodies[0];
            Assert.DoesNotContain("racer", body);
            HttpEncryptor.RestoreKey();
            Dictionary<string, object> sent = Prime31.Json.decode(HttpEncryptor.Decoding(body)) as Dictionary<string, object>;
            Assert.Equal("racer", sent["NickName"]);
            Assert.Equal("0", sent["UKey"]);
            Assert.Equal("IOS", sent["DeviceOS"]);
            Assert.Equal("Nothing", sent["PushToken"]);

            Assert.Equal("7340021", DefineNetwork.m_ukey);
            Assert.Equal(1250, DefineNetwork.m_coins);
            Assert.Equal(9, DefineNetwork.m_hearts);
            Assert.Equal(10002, DefineNetwork.m_selCharacterID);
            Assert.Equal(50003, DefineNetwork.m_SelCharacterPart3);
            // The UKey is kept for the next login, encrypted under the device identifier.
            Assert.Equal("7340021", AESENC.AES.AESDecrypt128(PlayerPrefs.GetString("ToyRaceMyKey"), SystemInfo.deviceUniqueIdentifier));
        }
    }

    [Fact]
    public void Login_NextLoginSendsTheStoredKeyAndLaterRequestsUseTheSessionKey()
    {
        using (Responder server = new Responder((path, body) => Tuple.Create(200, path == "/Login/" ? LoginOk
            : "{\"ReturnCode\":\"0\",\"ServerTime\":\"2026-03-01 10:00:00\"}")))
        {
            Reset(server.url);
            bool connected = false;

            Run(DefineNetwork.RequestLoginMessage("racer", "pw"), 100);
            Run(DefineNetwork.RequestLoginMessage("racer", "pw"), 100);
            Run(DefineNetwork.RequestGetServerTime(r => connected = true, () => { }), 100);

            Assert.True(connected);
            HttpEncryptor.RestoreKey();
            Assert.Contains("\"UKey\":\"7340021\"", HttpEncryptor.Decoding(server.bodies[1]));
            Assert.Equal(string.Empty, HttpEncryptor.Decoding(server.bodies[2]));
            HttpEncryptor.SetKey("7340021");
            Assert.Contains("\"UKey\":\"7340021\"", HttpEncryptor.Decoding(server.bodies[2]));
        }
    }

    [Fact]
    public void Login_InvalidNickNameSetsTheFlagOnly()
    {
        using (Responder server = new Responder((path, body) => Tuple.Create(200, "{\"ReturnCode\":\"31\"}")))
        {
            Reset(server.url);

            Run(DefineNetwork.RequestLoginMessage("bad name", "pw"), 100);

            Assert.True(DefineNetwork.m_bInvalidNickName);
            Assert.Equal(string.Empty, DefineNetwork.m_ukey);
            Assert.False(DefineNetwork.m_bErrorConnection);
        }
    }

    [Fact]
    public void Login_ServerErrorRetriesFiveTimesThenFlagsTheConnection()
    {
        using (Responder server = new Responder((path, body) => Tuple.Create(500, "{}")))
        {
            Reset(server.url);

            Run(DefineNetwork.RequestLoginMessage("racer", "pw"), 2000);

            Assert.Equal(6, server.paths.Count);
            Assert.True(DefineNetwork.m_bErrorConnection);
            Assert.Equal(string.Empty, DefineNetwork.m_ukey);
            // Five waits of m_fSecRetryConnection (2 s) lie between the six attempts.
            Assert.True(Time.time >= 10f);
        }
    }
}
