/*
 * Follows m_Object's position and copies the rotation of the first Light found at start; it does
 * nothing when there is no light.
 */
using UnityEngine;

public class InheritOrientation : MonoBehaviour {

	public GameObject m_Object;
	
	Light m_Light;
	
	// Use this for initialization
	void Start () {
		m_Light = FindObjectOfType<Light>();
	}
	
	void LateUpdate () {
		if ( m_Light == null ) return;
		
		transform.position = m_Object.transform.position;
		transform.rotation = m_Light.transform.rotation;
	}
}
