using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NetworkingShim;
using UnityEngine;
using Xunit;

// Launcher jobs: launch.cfg, panel switching, LAN discovery, the lobby's game config. Loopback only.
[Collection("World")]
public class LauncherTests
{
    // Runs the body with the working directory holding a launch.cfg of that text (Launch reads it from there).
    static void WithLaunchConfig(string text, Action body)
    {
        string dir = Path.Combine(Path.GetTempPath(), "launch-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "launch.cfg"), text);
        string previous = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(dir);
        try { body(); }
        finally { Directory.SetCurrentDirectory(previous); Directory.Delete(dir, true); }
    }

    // Frames at the fixed step, with a little wall time for the socket threads, until the condition holds.
    static bool RunUntil(Func<bool> condition)
    {
        for (int i = 0; i < 300 && !condition(); i++) { EngineLoop.Frame(World.Step); System.Threading.Thread.Sleep(5); }
        return condition();
    }

    static int FreePort(bool udp)
    {
        if (udp) using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start(); int port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
        return port;
    }

    static GameObject Launcher()
    {
        var go = new GameObject("Launcher");
        go.SetActive(false);
        go.AddComponent<Launch>();
        go.AddComponent<NetworkView>();
        go.AddComponent<TINetwork>();
        go.AddComponent<GUI_HostOrJoin>().enabled = false;
        go.AddComponent<GUI_HostSetup>().enabled = false;
        return go;
    }

    [Fact]
    public void LaunchReadsKeyValuesAndSkipsCommentAndMalformedLines()
    {
        World.Fresh();
        WithLaunchConfig("\\host_or_join = join\n host_autoconfigure = true \nno separator\na=b=c\nport=\n\tclient_autoconnect\t=\tTrue\n", () =>
        {
            new GameObject("Launch").AddComponent<Launch>();
            Assert.Equal(new Dictionary<string, string> { { "host_autoconfigure", "true" }, { "client_autoconnect", "True" } }, Launch.Config);
        });
    }

    [Fact]
    public void PanelsShowOneAtATime()
    {
        World.Fresh();
        WithLaunchConfig("", () =>
        {
            GameObject go = Launcher();
            go.SetActive(true);
            World.Run(World.Step);
            Assert.True(go.GetComponent<GUI_HostOrJoin>().enabled);
            Assert.False(go.GetComponent<GUI_HostSetup>().enabled);

            GUI.QueueClick("Host Game");
            World.Run(World.Step);
            Assert.False(go.GetComponent<GUI_HostOrJoin>().enabled);
            Assert.True(go.GetComponent<GUI_HostSetup>().enabled);

            GUIPanels.Activate("");
            Assert.False(go.GetComponent<GUI_HostOrJoin>().enabled || go.GetComponent<GUI_HostSetup>().enabled);
        });
    }

    [Fact]
    public void AClientThatTriesToStartAServerStaysOutOfTheLobby()
    {
        World.Fresh();
        WithLaunchConfig("", () =>
        {
            GameObject go = Launcher();
            var lobby = go.AddComponent<GUI_GameLobby>();
            lobby.enabled = false;
            go.SetActive(true);
            World.Run(World.Step);
            GUI.QueueClick("Host Game");
            World.Run(World.Step);
            Network.isClient = true;
            try
            {
                GUI.QueueClick("Start Server");
                World.Run(World.Step);
                Assert.False(lobby.enabled || Network.isServer);
                Assert.True(go.GetComponent<GUI_HostOrJoin>().enabled);
            }
            finally { Network.isClient = false; }
        });
    }

    [Fact]
    public void AConfiguredChoiceOpenedFromHostOrJoinsOnEnableStaysOpen()
    {
        World.Fresh();
        WithLaunchConfig("host_or_join=host\n", () =>
        {
            GameObject go = Launcher();
            go.SetActive(true);
            World.Run(World.Step);
            Assert.False(go.GetComponent<GUI_HostOrJoin>().enabled);
            Assert.True(go.GetComponent<GUI_HostSetup>().enabled);
        });
    }

    [Fact]
    public void DiscoveryAddsRefreshesAndCullsHostsAndIgnoresForeignOrBadPackets()
    {
        World.Fresh();
        int port = FreePort(true);
        var go = new GameObject("Discovery");
        go.SetActive(false);
        var discovery = go.AddComponent<PellaRenHostDiscovery>();
        discovery.m_BroadcastListenPort = port;
        discovery.m_DiscoveryKeepalive = 3f;
        go.SetActive(true);
        var sender = new PellaRen.TIUdpSend();
        sender.Init(IPAddress.Loopback.ToString(), port);
        Func<string, string> host = name => "[CastNET]" + PellaRen.PellaRenUtils.ToJson(new HostData
            { gameName = name, gameType = "[TI]MyGame", comment = "", ip = new[] { IPAddress.Loopback.ToString() }, port = 19510 });
        Action<string> send = text => sender.Send(Encoding.ASCII.GetBytes(text));
        try
        {
            send(host("first"));
            Assert.True(RunUntil(() => discovery.GetHostList().Count == 1));
            Assert.Equal(19510, discovery.GetHostList()[0].data.port);

            send(host("renamed").Substring("[CastNET]".Length));
            send("[CastNET]{\"ip\": [\"127.0.0.2\"");
            System.Threading.Thread.Sleep(100);
            World.Run(0.5f);
            Assert.Equal("first", Assert.Single(discovery.GetHostList()).data.gameName);

            send(host("refreshed"));
            Assert.True(RunUntil(() => discovery.GetHostList().Exists(h => h.data.gameName == "refreshed")));
            Assert.Single(discovery.GetHostList());

            World.Run(2.8f); // refreshed less than the keepalive ago: still listed
            Assert.Single(discovery.GetHostList());
            World.Run(0.3f);
            Assert.Empty(discovery.GetHostList());
        }
        finally { sender.Shutdown(); }
    }

    [Fact]
    public void HostedLobbyAnnouncesItselfAndItsGameConfigIsReadBackToTheLocalPlayerIndex()
    {
        World.Fresh();
        int gamePort = FreePort(false), castPort = FreePort(true);
        PlayerManager_Marbles manager = null;
        EngineLoop.RegisterScene("lobby-test-level", () =>
        {
            var game = new GameObject("Game");
            game.SetActive(false);
            game.AddComponent<NetworkView>();
            game.AddComponent<Game_Marbles>();
            manager = game.AddComponent<PlayerManager_Marbles>();
            manager.m_PlayerControllerPrefab = manager.m_PlayerRemotePrefab = EngineLoop.Prefab(new GameObject("Prefab"));
            manager.m_SpawnSets = new[] { new GameObject("Spawns1") };
            game.SetActive(true);
        });
        var initLines = new List<string>();
        Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("PlayerManager.Init()")) initLines.Add(text); };
        Application.logMessageReceived += onLog;
        try
        {
            WithLaunchConfig("host_or_join=host\nhost_autoconfigure=true\n", () =>
            {
                GameObject go = Launcher();
                go.GetComponent<TINetwork>().m_GamePort = gamePort;
                go.AddComponent<GameLauncher>();
                var broadcast = go.AddComponent<PellaRenHostBroadcast>();
                broadcast.m_BroadcastAddress = IPAddress.Loopback.ToString();
                broadcast.m_BroadcastPort = castPort;
                var lobby = go.AddComponent<GUI_GameLobby>();
                lobby.m_LevelName = "lobby-test-level";
                lobby.enabled = false;
                var listener = new GameObject("Discovery");
                listener.SetActive(false);
                var discovery = listener.AddComponent<PellaRenHostDiscovery>();
                discovery.m_BroadcastListenPort = castPort;
                listener.SetActive(true);
                go.SetActive(true);

                Assert.True(RunUntil(() => lobby.enabled && discovery.GetHostList().Count == 1));
                Assert.Equal(gamePort, discovery.GetHostList()[0].data.port);
                Assert.Contains(Network.player.ipAddress + ":" + gamePort, string.Join("|", GUI.lastFrame));

                GUI.QueueClick("Start Game");
                Assert.True(RunUntil(() => initLines.Count > 0));
                Assert.Equal("PlayerManager.Init() = 0, 1", initLines[0]);
                Assert.Single(manager.m_PlayerControllers);
            });
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            World.Fresh();
        }
    }
}
