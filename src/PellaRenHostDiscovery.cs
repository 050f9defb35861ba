/*
 * Builds a list of game hosts from JSON announcements received over UDP on m_BroadcastListenPort
 * and from master server host lists requested every m_MasterServerInterval seconds. Both sources
 * feed UpdateOrAddHost, which matches entries on their first IP address and refreshes their
 * timestamp. Each Update drains received packets, then drops entries not refreshed within
 * m_DiscoveryKeepalive seconds. Enabling starts the listener and poller, and disabling stops both.
 * GetHostList returns the live list itself rather than a copy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class HostEntry
{
	public NetworkingShim.HostData data = null;
	public float timestamp = 0; // Time since-startup of last time host was updated.
}

public class PellaRenHostDiscovery : MonoBehaviour
{
	public string                   m_GameType                  = "[TI]MyGame";
	public int                      m_BroadcastListenPort       = 5100;
	public float                    m_DiscoveryKeepalive        = 15f;
	public float                    m_MasterServerInterval      = 15f;

	private List<HostEntry>         m_DiscoveredHosts           = new List<HostEntry>();
	private PellaRen.TIUdpReceive      m_DiscoveryListener         = null;
	private byte[]                  m_RecieveBuffer;

	private IEnumerator             m_MasterServerPoller;
	void OnEnable()
	{
		BeginDiscovery();
	}

    void Update() {
		ProcessBroadcasts();
		CullOldHostEntries();
	}

    void OnDisable()
    {
        EndDiscovery();
    }

	/// <summary>
	/// On HostListReceived, every polled host is logged with its IP entries and merged the same way
	/// as LAN hosts.
	/// </summary>
	void OnMasterServerEvent(NetworkingShim.MasterServerEvent e)
	{
		Debug.Log("[" + Time.time + "] OnMasterServerEvent( " + e.ToString() + " )");
		if (e == NetworkingShim.MasterServerEvent.HostListReceived)
		{
			NetworkingShim.HostData[] hosts = NetworkingShim.MasterServer.PollHostList();
			Debug.Log(hosts.Length + " hosts updated.");
			foreach(var host in hosts)
			{
                string ip = "";
                foreach (var ipEntry in host.ip)
                {
                    ip += ipEntry + " ";
                }
                Debug.Log(ip);
				UpdateOrAddHost(host);
			}
		}
	}

	private void BeginDiscovery()
    {
        // Ending first means re-enabling never leaves an earlier listener or poller running.
        EndDiscovery();

        // Prepare for lan discovery
        m_DiscoveryListener = new PellaRen.TIUdpReceive();
        m_DiscoveryListener.Init(m_BroadcastListenPort);
        
        m_MasterServerPoller = COMasterServerPoll(m_GameType);
		StartCoroutine(m_MasterServerPoller);
    }

    private void EndDiscovery()
    {
        if (m_DiscoveryListener != null)
        {
            m_DiscoveryListener.Shutdown();
            m_DiscoveryListener = null;
        }

		if (m_MasterServerPoller != null)
		{
			StopCoroutine(m_MasterServerPoller);
			m_MasterServerPoller = null;
		}
    }

    private void ProcessBroadcasts()
    {
        if (m_DiscoveryListener == null)
            return;

		Queue<PellaRen.TIIPPacket> packets = m_DiscoveryListener.Read();
		while (packets.Count > 0)
		{
			ProcessPacket(packets.Dequeue());
		}
    }

	private void CullOldHostEntries()
	{
		List<int> culledIndices = null;
		int count = m_DiscoveredHosts.Count;
		for (int i = 0; i < count; i++)
		{
			// With m_DiscoveryKeepalive at 15, an entry last refreshed at time 10 is culled on the
			// first Update after time 25.
			if (Time.time > m_DiscoveredHosts[i].timestamp + m_DiscoveryKeepalive)
			{
				if (culledIndices == null)
					culledIndices = new List<int>();
				culledIndices.Add(i);
			}
		}

		if (culledIndices != null)
		{
			culledIndices.Sort();

			Debug.Log(culledIndices.Count + " hosts culled.");
			// Removing from the highest index down keeps the lower indices that are still to be
			// removed valid.
			for (int i = culledIndices.Count - 1; i > -1; i--)
			{
				m_DiscoveredHosts.RemoveAt(culledIndices[i]);
			}
		}
	}

	private void ProcessPacket(PellaRen.TIIPPacket packet)
	{
        var fromStr = Encoding.ASCII.GetString(packet.bytes);

        // A packet is used only if its ASCII text starts with "[CastNET]". Everything from the
        // first '{' to the end is parsed as HostData JSON, and packets with no '{' or that fail to
        // parse are dropped.
        if (!fromStr.StartsWith("[CastNET]"))
            return;

        int firstOpenBracIdx = fromStr.IndexOf("{", 0);
        if (firstOpenBracIdx < 0)
            return;
		int jsonStrLen = fromStr.Length - firstOpenBracIdx;
        string jsonStr = fromStr.Substring(firstOpenBracIdx, jsonStrLen);
        
        NetworkingShim.HostData hostData = new NetworkingShim.HostData();
        try
        {
            PellaRen.PellaRenUtils.FromJson(jsonStr, ref hostData);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("Failed to deserialize host data from broadcast message: " + ex.Message);
            return;
        }

        if (hostData != null) UpdateOrAddHost(hostData);
	}

    private void UpdateOrAddHost(NetworkingShim.HostData data)
    {
        // Hosts without a first IP are ignored, since that address is the identity used for
        // matching.
        if (data == null || data.ip == null || data.ip.Length == 0 || data.ip[0] == null)
            return;

        for (int i = 0; i < m_DiscoveredHosts.Count; i++)
        {
            // A known address replaces the stored data in place, so the entry keeps its list
            // position.
            if (m_DiscoveredHosts[i].data.ip[0].Equals(data.ip[0]))
            {
                m_DiscoveredHosts[i].data = data;
                m_DiscoveredHosts[i].timestamp = Time.time;
                return;
            }
        }
        HostEntry host = new HostEntry();
        host.data = data;
        host.timestamp = Time.time;
        Debug.Log("New Host: " + host.data.ip[0] + " " + host.timestamp);
        m_DiscoveredHosts.Add(host);
    }

	private IEnumerator COMasterServerPoll(string gameType)
	{
		while (true)
		{
            // The cached host list is cleared before each request, and the results are read in
            // OnMasterServerEvent.
            NetworkingShim.MasterServer.ClearHostList();
            NetworkingShim.MasterServer.RequestHostList(gameType);
			yield return new WaitForSeconds(m_MasterServerInterval);
		}
	}

	public List<HostEntry> GetHostList()
    {
		return m_DiscoveredHosts;
    }
}
