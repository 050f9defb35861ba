// The `launcher` scene: the one object the launcher's scene holds (network, level launcher, LAN discovery and
// announcement, the GUI panels, launcher menu, log overlay, network event log).
using System.Net;
using UnityEngine;

public static class LauncherScene
{
    public static void Build()
    {
        var launcher = new GameObject("Launcher");
        launcher.SetActive(false); // every component exists before the first Awake, as in a loaded scene
        launcher.AddComponent<Launch>();
        launcher.AddComponent<NetworkingShim.NetworkView>();
        launcher.AddComponent<TINetwork>();
        launcher.AddComponent<GameLauncher>();
        launcher.AddComponent<PellaRenHostDiscovery>().enabled = false; // the host browser opens it
        // A setting: it points at this machine unless a run sets it otherwise (never the LAN's broadcast address here).
        launcher.AddComponent<PellaRenHostBroadcast>().m_BroadcastAddress = IPAddress.Loopback.ToString();
        launcher.AddComponent<GUI_HostOrJoin>().enabled = false;
        launcher.AddComponent<GUI_HostSetup>().enabled = false;
        launcher.AddComponent<GUI_HostBrowser>().enabled = false;
        launcher.AddComponent<GUI_GameLobby>().m_LevelName = "level";
        launcher.GetComponent<GUI_GameLobby>().enabled = false;
        launcher.AddComponent<GUI_LauncherMenu>();
        launcher.AddComponent<LogOverlay>();
        launcher.AddComponent<NetworkMessages>();
        launcher.SetActive(true);
    }
}
