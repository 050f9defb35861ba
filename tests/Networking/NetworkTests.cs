/*
 * Runs this test process as one network peer against the built Host example, started as a second
 * process. The Host is scripted by text commands on its standard input and answers on its standard
 * output. HostPeer queues commands and sends them only between the Host's short waits, so the Host
 * keeps stepping frames, while Until steps this side's frames until a condition on either peer
 * holds. NetSeen sits on the local Net object to record connection callbacks and the scene-load
 * RPC. The tests cover RPC argument types, state sync, destroy and disconnect, refused
 * connections, and the full launcher-to-level flow of two marbles.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using NetworkingShim;
using UnityEngine;
using Xunit;

// Records the callbacks and the RPC that reach the tests' own peer.
public class NetSeen : MonoBehaviour
{
    /// <summary>
    /// Each callback appends a short line, and the tests poll this list through Until.
    /// </summary>
    public List<string> m_Seen = new List<string>();
    /// <summary>
    /// The message info of the last RPC_LoadScene, kept for checking its sender, view and
    /// timestamp.
    /// </summary>
    public NetworkMessageInfo m_Info;

    void OnConnectedToServer() { m_Seen.Add("connected"); }
    void OnFailedToConnect(NetworkConnectionError error) { m_Seen.Add("failed " + error); }
    void OnDisconnectedFromServer(NetworkDisconnection how) { m_Seen.Add("disconnected " + how); }

    [RPC]
    void RPC_LoadScene(string configJson, NetworkMessageInfo info) { m_Seen.Add("load " + configJson); m_Info = info; }
}

// The other peer: the built Host in its own process, kept running frames in short waits with the commands between them.
sealed class HostPeer : IDisposable
{
    /// <summary>
    /// The Host echoes each command it reads with a "&gt; " prefix; the echo of this wait is the
    /// cue to send the next batch.
    /// </summary>
    const string Tick = "wait 0.1";
    readonly Process m_Process;
    /// <summary>
    /// Commands wait here until the next tick echo; output lines are collected here from the
    /// process's reader thread.
    /// </summary>
    readonly ConcurrentQueue<string> m_Pending = new ConcurrentQueue<string>();
    readonly ConcurrentQueue<string> m_Lines = new ConcurrentQueue<string>();

    public HostPeer(string scene, params string[] setup)
    {
        // The Host's build path reuses the last two folder names of this test output directory.
        DirectoryInfo output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
        string dll = Path.Combine(output.FullName, "../../../../examples/Host/bin", output.Parent.Name, output.Name, "Host.dll");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(dll);
        info.ArgumentList.Add(scene);
        m_Process = Process.Start(info);
        // Subscribed before reading starts; every echoed tick triggers Write, so commands go out
        // one batch per tick.
        m_Process.OutputDataReceived += (sender, e) => { if (e.Data != null) { m_Lines.Enqueue(e.Data); if (e.Data == "> " + Tick) Write(); } };
        m_Process.BeginOutputReadLine();
        // Setup commands are only queued here; the first Write sends them along with the first
        // tick.
        foreach (string command in setup) Do(command);
        Write();
    }

    public void Do(string command) { m_Pending.Enqueue(command); }
    public bool Has(string text) { return m_Lines.Any(line => line.Contains(text)); }

    // The position that the last `show NAME` printed, once its answer came
    public Vector3? Shown(string name)
    {
        string[] lines = m_Lines.ToArray();
        // The answer is read two lines after the echoed command, and null is returned until that
        // line exists and matches.
        int i = Array.LastIndexOf(lines, "> show " + name);
        Match m = i < 0 || i + 2 >= lines.Length ? Match.Empty : Regex.Match(lines[i + 2], @"position \(([-\d.]+), ([-\d.]+), ([-\d.]+)\)");
        if (!m.Success) return null;
        // Parsed with the invariant culture, so the dots the Host prints read as decimal points on
        // any machine.
        Func<int, float> at = g => float.Parse(m.Groups[g].Value, System.Globalization.CultureInfo.InvariantCulture);
        return new Vector3(at(1), at(2), at(3));
    }

    void Write()
    {
        // Write runs both from the constructor and from the output thread; the lock keeps each
        // batch and its tick together.
        lock (m_Pending)
        {
            while (m_Pending.TryDequeue(out string command)) m_Process.StandardInput.WriteLine(command);
            m_Process.StandardInput.WriteLine(Tick);
        }
    }

    public void Dispose()
    {
        // Kills the Host if it is still running, then waits for it to exit before releasing the
        // process.
        if (!m_Process.HasExited) m_Process.Kill();
        m_Process.WaitForExit();
        m_Process.Dispose();
    }
}

[Collection("World")]
public class NetworkTests
{
    /// <summary>
    /// Asks the OS for an unused loopback port by binding port 0, then frees it for the peers.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    // A fresh world with no session left over from a failed test
    static void Fresh()
    {
        // Disconnects any leftover session and runs a frame to deliver that before the world is
        // cleared.
        Network.Disconnect(0);
        EngineLoop.Frame(World.Step);
        World.Fresh();
    }

    // Runs frames at the fixed step (paced so the other process keeps up) until done, or fails after the timeout.
    static void Until(Func<bool> done, float seconds = 15f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // Fails the test once the limit passes; the 10 ms sleep paces frames for the Host.
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out");
            EngineLoop.Frame(World.Step);
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void ClientAndHostServerConnectCallEachOtherSyncStateDestroyAndPart()
    {
        Fresh();
        int port = FreePort();
        // The Host builds its own Net, PM and Avatar, with the Avatar's transform synced
        // unreliably, then starts serving on the chosen port.
        using var host = new HostPeer("empty", "new Net", "add Net NetworkView", "add Net TINetwork", "add Net NetworkMessages", "add Net GameLauncher",
            "set Net TINetwork.m_GamePort " + port, "new PM", "add PM NetworkView", "add PM PlayerManager", "new Avatar", "add Avatar NetworkView",
            "set Avatar NetworkView.observed Avatar", "set Avatar NetworkView.stateSynchronization Unreliable", "set Avatar Transform.position 5,6,7",
            "send Net StartServer");
        // This peer builds the same three objects, so the RPCs and state addressed to them find
        // local views.
        var net = new GameObject("Net");
        NetworkView netView = net.AddComponent<NetworkView>();
        TINetwork tiNetwork = net.AddComponent<TINetwork>();
        net.AddComponent<GameLauncher>();
        NetSeen seen = net.AddComponent<NetSeen>();
        NetworkView pm = new GameObject("PM").AddComponent<NetworkView>();
        var avatar = new GameObject("Avatar");
        NetworkView avatarView = avatar.AddComponent<NetworkView>();
        avatarView.observed = avatar.transform;
        avatarView.stateSynchronization = NetworkStateSynchronization.Unreliable;

        Until(() => host.Has("OnServerInitialized()"));
        // Connects only after the Host reports the server up; the connection counts once both
        // sides have seen it.
        Assert.True(tiNetwork.ConnectToHost(new HostData { ip = new[] { IPAddress.Loopback.ToString() }, port = port }));
        Until(() => seen.m_Seen.Contains("connected") && host.Has("OnPlayerConnected() => " + Network.player));
        string me = Network.player.ToString();
        Assert.True(Network.isClient);

        // The server owns the scene view Avatar: its pose follows here.
        Until(() => Vector3.Distance(avatar.transform.position, new Vector3(5, 6, 7)) < 1e-4f);

        // Client to server: each argument arrives as its parameter's type (the float as an int).
        NetworkViewID id = Network.AllocateViewID();
        Vector3 position = new Vector3(1, 2, 3);
        Quaternion rotation = Quaternion.Euler(0, 90, 0);
        // Both RPCs go to the server. The Host logs each call with its arguments, and the wait
        // matches them formatted as they are here.
        pm.RPC("RPC_SpawnNetworkPlayer", RPCMode.Server, 3, id, position, rotation);
        pm.RPC("RPC_DestroyNetworkPlayer", RPCMode.Server, 2f);
        Until(() => host.Has(string.Format("RPC_SpawnNetworkPlayer( {0}, {1}, {2}, {3} )", 3, id, position, rotation)) && host.Has("RPC_DestroyNetworkPlayer( 2 )"));

        // Server to client: a string, with who sent it, when and to which view; GameLauncher answers the sender alone.
        string config = "{\"levelName\":\"nolevel\",\"playerCount\":2}";
        host.Do("send Net ServerLoadScene " + config);
        Until(() => seen.m_Seen.Contains("load " + config) && host.Has("Player Ready: " + me));
        // The sender is the server, seen at this machine's first local IPv4 address and the game
        // port.
        Assert.Equal(PellaRen.PellaRenUtils.GetLocalIPv4()[0] + ":" + port, seen.m_Info.sender.ToString());
        Assert.Same(netView, seen.m_Info.networkView);
        Assert.InRange(seen.m_Info.timestamp, 0, Network.time);

        // Destroying the view here removes the Avatar on both peers; the Host waits 0.5 s before
        // show reports the object missing.
        Network.Destroy(avatarView.viewID);
        host.Do("wait 0.5");
        host.Do("show Avatar");
        Until(() => avatar == null && host.Has("error: no object Avatar"));

        // Shutdown parts cleanly, and both sides report the disconnection.
        tiNetwork.Shutdown();
        Until(() => seen.m_Seen.Contains("disconnected Disconnected") && host.Has("OnPlayerDisconnected() => " + me));
        Assert.False(Network.isClient);
    }

    [Fact]
    public void ConnectionsFailWithNoServerPastTheLimitAndASecondServerCannotTakeTheBusyPort()
    {
        Fresh();
        int port = FreePort();
        NetSeen seen = new GameObject("Net").AddComponent<NetSeen>();
        // With nothing listening, Connect itself returns NoError; the failure arrives later as a
        // callback.
        Assert.Equal(NetworkConnectionError.NoError, Network.Connect(IPAddress.Loopback.ToString(), port));
        Until(() => seen.m_Seen.Contains("failed ConnectionFailed"));

        using var host = new HostPeer("empty", "new Net", "add Net NetworkView", "add Net TINetwork", "add Net NetworkMessages",
            "set Net TINetwork.m_GamePort " + port, "set Net TINetwork.m_PlayerLimit 0", "send Net StartServer");
        Until(() => host.Has("OnServerInitialized()"));
        // A second server on the Host's port fails to open its socket, and this peer is left not
        // serving.
        Assert.Equal(NetworkConnectionError.CreateSocketOrThreadFailure, Network.InitializeServer(4, port, false));
        Assert.False(Network.isServer);

        Assert.Equal(NetworkConnectionError.NoError, Network.Connect(IPAddress.Loopback.ToString(), port));
        Until(() => seen.m_Seen.Contains("failed TooManyConnectedPlayers"));
        Assert.False(Network.isClient);
        Assert.False(host.Has("OnPlayerConnected"));
    }

    // G1: the Host hosts by clicks and this peer joins through the host browser; after RunGame each peer's marble
    // shows on the other peer as its proxy and follows it.
    [Fact]
    public void EachPeersMarbleShowsOnTheOtherAsAProxyThatFollowsIt()
    {
        Fresh();
        int port = FreePort(), castPort;
        // A free UDP port for the host broadcast, found the same way by binding port 0 and
        // releasing it.
        using (var u = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0))) castPort = ((IPEndPoint)u.Client.LocalEndPoint).Port;
        using var host = new HostPeer("launcher", "set Launcher TINetwork.m_GamePort " + port,
            "set Launcher PellaRenHostBroadcast.m_BroadcastPort " + castPort, "frames 2", "click Host Game", "click Start Server");
        // The level scene that the launcher loads is registered with Level.Build, so its static
        // registries start empty.
        EngineLoop.RegisterScene("level", Level.Build);
        LauncherScene.Build();
        // The local host browser listens on the Host's broadcast port.
        GameObject.Find("Launcher").GetComponent<PellaRenHostDiscovery>().m_BroadcastListenPort = castPort;
        try
        {
            string ip = PellaRen.PellaRenUtils.GetLocalIPv4()[0];
            Until(() => GUI.lastFrame.Contains("Button \"Join Game\" (10,50,150,35)"));
            GUI.QueueClick("Join Game");
            // The Host shows up in the browser as a button named by this machine's local IPv4
            // address.
            Until(() => GUI.lastFrame.Exists(c => c.StartsWith("Button \"" + ip + "\"")));
            GUI.QueueClick(ip);
            Until(() => Network.isClient && host.Has("OnPlayerConnected()"));

            // The Host starts the game and presses E and W; this peer holds the same keys to pass
            // its start screen and roll forward.
            host.Do("click Start Game");
            host.Do("key E");
            host.Do("key W");
            Input.SetKey(KeyCode.E, true);
            Input.SetKey(KeyCode.W, true);
            GameObject proxy = null;
            // Waits up to 40 s for the Host's marble to appear here as RemoteAvatar_1 past z = 3,
            // and for the marble of the controller at index 1 to pass z = 3 too.
            Until(() => (proxy = GameObject.Find("RemoteAvatar_1")) != null && proxy.transform.position.z > 3f
                && PlayerController.Fetch(1) != null && PlayerController.Fetch(1).m_SpawnedAvatarObject.transform.position.z > 3f, 40f);
            Assert.InRange(proxy.transform.position.x, -1f, 1f);    // the host's lane, x = 0

            // The Host is asked for this peer's proxy, RemoteAvatar_2, and its printed position
            // must show it in the client's lane and past z = 3.
            host.Do("show RemoteAvatar_2");
            Until(() => host.Shown("RemoteAvatar_2") != null);
            Assert.InRange(host.Shown("RemoteAvatar_2").Value.x, 1f, 3f);    // the client's lane, x = 2
            Assert.True(host.Shown("RemoteAvatar_2").Value.z > 3f);
            // The Host must never have reported a message for an unknown view id.
            Assert.False(host.Has("no NetworkView has ViewID"));
        }
        finally { Fresh(); }
    }
}
