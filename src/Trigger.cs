using UnityEngine;
using System.Collections.Generic;

public class Trigger : MonoBehaviour {

	List<GameObject>m_TriggeringObjects = new List<GameObject>();

	public bool m_IsDown = false;

	// Update is called once per frame
	void Update ()
	{
		//remove objects no longer in use/existance
		m_TriggeringObjects.RemoveAll( x => x == null );
	
		//update trigger status
		m_IsDown = (m_TriggeringObjects.Count > 0);
	}
	
	void OnTriggerEnter(Collider c)
	{
		m_TriggeringObjects.Add( c.gameObject );
	}
	
	void OnTriggerExit(Collider c)
	{
		m_TriggeringObjects.RemoveAll( x => x == c.gameObject );
	}
	
	public bool IsDown()
	{
		return (m_TriggeringObjects.Count > 0);
	}
}
