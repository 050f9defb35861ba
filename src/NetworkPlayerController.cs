/*
 * Pushes this object's Rigidbody on each physics step using the Horizontal and Vertical axes,
 * mapped onto X and Z and scaled by m_Scale.
 */
using UnityEngine;

using NetworkingShim;

public class NetworkPlayerController : MonoBehaviour {

	public GameObject m_ProxyPrefab;

	public NetworkView m_NetView;

	public float m_Scale = 1;

	void Awake() {
		m_NetView = GetComponent<NetworkView>();
	}
	
	void FixedUpdate() {
        Vector3 dir = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
        dir *= m_Scale;
        GetComponent<Rigidbody>().AddForce(dir, ForceMode.Acceleration);
	}
}
