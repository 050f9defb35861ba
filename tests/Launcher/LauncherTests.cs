/*
 * Runs the launcher's components in process on the engine's frame loop. It covers launch.cfg
 * parsing, which GUI panel is enabled, the Escape menu's Disconnect, the log overlay, JSON round
 * trips of network types, LAN discovery over loopback UDP, and a hosted lobby that starts a level.
 * Most tests build a Launcher object inside WithLaunchConfig, then step frames and queue GUI
 * clicks; socket tests bind ports picked by FreePort and poll with RunUntil. The world, the
 * working directory, the Network flags and the log handlers are process-wide, so tests reset them
 * in finally blocks.
 */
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
        // Each call gets a unique temp folder. Because the working directory is changed for the
        // whole process, it is restored and the folder deleted even when the body throws.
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
        // Runs at most 300 frames, which is five simulated seconds at the fixed step, each with 5
        // ms of real time for background socket threads. The condition is checked once more at the
        // end, so a success on the last frame counts.
        for (int i = 0; i < 300 && !condition(); i++) { EngineLoop.Frame(World.Step); System.Threading.Thread.Sleep(5); }
        return condition();
    }

    static int FreePort(bool udp)
    {
        // Binding port 0 lets the OS pick a free port, which is read back and then released for
        // the test to use.
        if (udp) using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) return ((IPEndPoint)u.Client.LocalEndPoint).Port;
        var t = new TcpListener(IPAddress.Loopback, 0);
        t.Start(); int port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
        return port;
    }

    static GameObject Launcher()
    {
        var go = new GameObject("Launcher");
        // Components are added while the object is inactive, so none starts until SetActive(true)
        // wakes them together. Both GUI panels start disabled so the test can see which one the
        // launcher turns on.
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
        // The backslash line is a comment, "no separator" and "a=b=c" are malformed, and "port="
        // has no value, so only two keys remain. Keys and values are trimmed of spaces and tabs,
        // and the case of the value is kept.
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
            // One frame lets the launcher enable its first panel.
            World.Run(World.Step);
            Assert.True(go.GetComponent<GUI_HostOrJoin>().enabled);
            Assert.False(go.GetComponent<GUI_HostSetup>().enabled);

            GUI.QueueClick("Host Game");
            World.Run(World.Step);
            Assert.False(go.GetComponent<GUI_HostOrJoin>().enabled);
            Assert.True(go.GetComponent<GUI_HostSetup>().enabled);

            // An empty name enables neither panel.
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
            // Pretending to be a client already makes Start Server refuse. The flag is static, so
            // the finally block clears it for later tests.
            Network.isClient = true;
            try
            {
                GUI.QueueClick("Start Server");
                World.Run(World.Step);
                // The launcher must stay out of the lobby, must not become a server, and must go
                // back to HostOrJoin.
                Assert.False(lobby.enabled || Network.isServer);
                Assert.True(go.GetComponent<GUI_HostOrJoin>().enabled);
            }
            finally { Network.isClient = false; }
        });
    }

    // L7: the menu's Disconnect returns a host to HostOrJoin; one configured to host at once is back in its lobby.
    [Fact]
    public void MenuDisconnectReturnsToHostOrJoinAndAnAutoconfiguredHostToItsLobby()
    {
        // The same game and broadcast ports serve both passes.
        int port = FreePort(false), castPort = FreePort(true);
        var errors = new List<string>();
        // Any error logged during either pass fails the test at the end.
        Application.LogCallback onLog = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += onLog;
        try
        {
            foreach (bool autoconfigure in new[] { false, true })
            {
                World.Fresh();
                // The first pass has no config, so the host is started by clicks. In the second
                // pass, launch.cfg makes it host and autoconfigure, so it reaches the lobby
                // without clicks.
                WithLaunchConfig(autoconfigure ? "host_or_join=host\nhost_autoconfigure=true\n" : "", () =>
                {
                    GameObject go = Launcher();
                    go.GetComponent<TINetwork>().m_GamePort = port;
                    go.AddComponent<PellaRenHostBroadcast>().m_BroadcastAddress = IPAddress.Loopback.ToString();
                    go.GetComponent<PellaRenHostBroadcast>().m_BroadcastPort = castPort;
                    var lobby = go.AddComponent<GUI_GameLobby>();
                    lobby.enabled = false;
                    go.AddComponent<GUI_LauncherMenu>();
                    go.SetActive(true);
                    World.Run(World.Step);
                    if (!autoconfigure)
                    {
                        GUI.QueueClick("Host Game");
                        World.Run(World.Step);
                        GUI.QueueClick("Start Server");
                    }
                    Assert.True(RunUntil(() => lobby.enabled && Network.isServer));

                    // Escape opens the menu, and its Disconnect button must be drawn at the given
                    // rectangle in the last GUI frame.
                    Level.Tap(KeyCode.Escape);
                    Assert.Contains("Button \"Disconnect\" (10,10,150,35)", GUI.lastFrame);
                    GUI.QueueClick("Disconnect");
                    World.Run(World.Step);
                    var hostOrJoin = go.GetComponent<GUI_HostOrJoin>();
                    // After Disconnect, a host started by hand ends on HostOrJoin, while an
                    // autoconfigured one serves again and is back in its lobby. The next line
                    // checks that only the expected state holds.
                    Assert.True(RunUntil(() => autoconfigure ? lobby.enabled && Network.isServer : hostOrJoin.enabled));
                    Assert.Equal(autoconfigure, lobby.enabled && Network.isServer && !hostOrJoin.enabled);
                    Assert.False(go.GetComponent<GUI_HostSetup>().enabled);
                });
            }
            Assert.Empty(errors);
        }
        finally
        {
            Application.logMessageReceived -= onLog;
            // Shuts down any server still running and resets the world before later tests.
            Network.Disconnect(0);
            World.Fresh();
        }
    }

    // L8: the log overlay draws what is logged; BackQuote hides it.
    [Fact]
    public void LogOverlayDrawsLoggedLinesUntilBackQuoteHidesThem()
    {
        World.Fresh();
        new GameObject("Overlay").AddComponent<LogOverlay>();
        // The overlay draws the logged line among the next frame's labels, and tapping BackQuote
        // removes it from the following frame.
        Debug.Log("overlay line");
        World.Run(World.Step);
        Assert.Contains(GUI.lastFrame, control => control.StartsWith("Label \"overlay line\""));
        Level.Tap(KeyCode.BackQuote);
        World.Run(World.Step);
        Assert.DoesNotContain(GUI.lastFrame, control => control.Contains("overlay line"));
    }

    // L10: a host, a player and a colour read back from their JSON; text that is not JSON is refused.
    [Fact]
    public void HostPlayerAndColourReadBackFromTheirJsonAndBadJsonIsRefused()
    {
        var host = new HostData { comment = "hi", connectedPlayers = 1, gameName = "game", gameType = "[TI]MyGame",
            ip = new[] { "127.0.0.1", "::1" }, passwordProtected = true, playerLimit = 4, port = 19510, useNat = false };
        // The target starts with different values, including a three-element ip array and useNat
        // true, so a passing check shows that each field was overwritten.
        var readHost = new HostData { ip = new[] { "x", "y", "z" }, useNat = true };
        Assert.True(PellaRen.PellaRenUtils.FromJson(PellaRen.PellaRenUtils.ToJson(host), ref readHost));
        Assert.Equal(("hi", 1, "game", "[TI]MyGame", true, 4, 19510, false),
            (readHost.comment, readHost.connectedPlayers, readHost.gameName, readHost.gameType, readHost.passwordProtected, readHost.playerLimit, readHost.port, readHost.useNat));
        Assert.Equal(host.ip, readHost.ip);

        var player = new NetworkPlayer("127.0.0.1", 47332);
        var readPlayer = new NetworkPlayer("", 0);
        Assert.True(PellaRen.PellaRenUtils.FromJson(PellaRen.PellaRenUtils.ToJson(player), ref readPlayer));
        Assert.Equal((player.ipAddress, player.port), (readPlayer.ipAddress, readPlayer.port));

        Color colour = new Color(1f, 0.5f, 0f, 0.25f), readColour = Color.black;
        Assert.True(PellaRen.PellaRenUtils.FromJson(PellaRen.PellaRenUtils.ToJson(colour), ref readColour));
        Assert.Equal(colour, readColour);

        // Truncated JSON, text that is not JSON, and two objects in a row are each refused, and
        // the failed read leaves the colour as it was.
        Assert.False(PellaRen.PellaRenUtils.FromJson("{\"r\": 1", ref readColour));
        Assert.False(PellaRen.PellaRenUtils.FromJson("not json", ref readHost));
        Assert.False(PellaRen.PellaRenUtils.FromJson("{} {}", ref readPlayer));
        Assert.Equal(colour, readColour);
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
        // With a keepalive of 3 seconds, a host not heard from for longer than that is removed
        // from the list.
        discovery.m_DiscoveryKeepalive = 3f;
        go.SetActive(true);
        var sender = new PellaRen.TIUdpSend();
        sender.Init(IPAddress.Loopback.ToString(), port);
        // A valid announcement is the [CastNET] prefix followed by HostData as JSON.
        Func<string, string> host = name => "[CastNET]" + PellaRen.PellaRenUtils.ToJson(new HostData
            { gameName = name, gameType = "[TI]MyGame", comment = "", ip = new[] { IPAddress.Loopback.ToString() }, port = 19510 });
        Action<string> send = text => sender.Send(Encoding.ASCII.GetBytes(text));
        try
        {
            send(host("first"));
            Assert.True(RunUntil(() => discovery.GetHostList().Count == 1));
            Assert.Equal(19510, discovery.GetHostList()[0].data.port);

            // A packet without the prefix and one with truncated JSON are both ignored: after some
            // real time and half a second of frames, the list still holds only first.
            send(host("renamed").Substring("[CastNET]".Length));
            send("[CastNET]{\"ip\": [\"127.0.0.2\"");
            System.Threading.Thread.Sleep(100);
            World.Run(0.5f);
            Assert.Equal("first", Assert.Single(discovery.GetHostList()).data.gameName);

            send(host("refreshed"));
            Assert.True(RunUntil(() => discovery.GetHostList().Exists(h => h.data.gameName == "refreshed")));
            Assert.Single(discovery.GetHostList());

            // The wait starts once the refresh has been seen. After 2.8 s the host is still
            // listed, and 0.3 s more passes the 3 s keepalive, so it is culled.
            World.Run(2.8f); // refreshed less than the keepalive ago: still listed
            Assert.Single(discovery.GetHostList());
            World.Run(0.3f);
            Assert.Empty(discovery.GetHostList());

            discovery.enabled = false; // closes the listener under its pending receive
            System.Threading.Thread.Sleep(100);
            // Re-enabling must open a new listener that receives again.
            discovery.enabled = true;
            send(host("reopened"));
            Assert.True(RunUntil(() => discovery.GetHostList().Count == 1));
        }
        finally { sender.Shutdown(); }
    }

    [Fact]
    public void HostedLobbyAnnouncesItselfAndItsGameConfigIsReadBackToTheLocalPlayerIndex()
    {
        World.Fresh();
        int gamePort = FreePort(false), castPort = FreePort(true);
        PlayerManager_Marbles manager = null;
        // This is the level that Start Game loads. The Game object gets its components, spawn set
        // and prefabs while inactive, then SetActive starts them, and the manager is kept for the
        // final check.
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
        // Collects the manager's Init log lines; the first is compared with the expected text.
        Application.LogCallback onLog = (text, stack, type) => { if (text.StartsWith("PlayerManager.Init()")) initLines.Add(text); };
        Application.logMessageReceived += onLog;
        try
        {
            WithLaunchConfig("host_or_join=host\nhost_autoconfigure=true\n", () =>
            {
                GameObject go = Launcher();
                go.GetComponent<TINetwork>().m_GamePort = gamePort;
                go.AddComponent<GameLauncher>();
                // The host announces on castPort and the Discovery object listens on it, so the
                // host must appear in that list.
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

                // launch.cfg makes the host autoconfigure, so it reaches the lobby without clicks.
                // The listed port and the address drawn by the lobby must both use the game port.
                Assert.True(RunUntil(() => lobby.enabled && discovery.GetHostList().Count == 1));
                Assert.Equal(gamePort, discovery.GetHostList()[0].data.port);
                Assert.Contains(Network.player.ipAddress + ":" + gamePort, string.Join("|", GUI.lastFrame));

                GUI.QueueClick("Start Game");
                Assert.True(RunUntil(() => initLines.Count > 0));
                // Start Game loads the registered level, and exactly one player controller is
                // expected.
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
