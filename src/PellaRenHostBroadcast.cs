/*
 * Sends one ASCII message over UDP to m_BroadcastAddress and m_BroadcastPort every
 * m_BroadcastInterval seconds until stopped or disabled. StartBroadcast first stops any earlier
 * broadcast, so only one sender and one coroutine exist at a time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PellaRenHostBroadcast : MonoBehaviour
{
	public int m_BroadcastInterval      = 5;
	public string m_BroadcastAddress    = "255.255.255.255";
	public int m_BroadcastPort          = 5100;

	private IEnumerator m_BroadcastProcess;
	private PellaRen.TIUdpSend m_BroadcastSender;

	void OnDisable()
	{
		StopBroadcast();
	}

    public void StartBroadcast(string message)
    {
		StopBroadcast();
		m_BroadcastSender = new PellaRen.TIUdpSend();
		m_BroadcastSender.Init(m_BroadcastAddress, m_BroadcastPort);

		m_BroadcastProcess = COBroadcast(m_BroadcastSender, message, m_BroadcastInterval);
		StartCoroutine(m_BroadcastProcess);
    }

	/// <summary>
	/// Works when nothing is running: it shuts the sender down, stops the coroutine, and nulls both
	/// fields.
	/// </summary>
	public void StopBroadcast()
	{
		if (m_BroadcastSender != null)
		{
			m_BroadcastSender.Shutdown();
		}
		m_BroadcastSender = null;

		if (m_BroadcastProcess != null)
		{
			StopCoroutine(m_BroadcastProcess);
		}
		m_BroadcastProcess = null;
	}

	private IEnumerator COBroadcast(PellaRen.TIUdpSend sender, string message, float interval)
	{
		byte[] buffer = Encoding.ASCII.GetBytes(message);
		while (true)
		{
			sender.Send(buffer);
			Debug.Log(Encoding.ASCII.GetString(buffer));
			yield return new WaitForSeconds(interval);
		}
	}
}
