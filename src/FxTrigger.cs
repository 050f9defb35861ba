using UnityEngine;

public class FxTrigger : MonoBehaviour
{
	public GameObject[] m_FxPrefabs;

	Transform m_DynamicRoot;

	void Start()
	{
		GameObject go = GameObject.FindGameObjectWithTag( "DynamicEntities" );

		if ( go != null )
		{
			m_DynamicRoot = go.transform;
		}
	}
	
	void OnTriggerEnter( Collider c )
	{
		if ( PlayerController.Fetch( c.gameObject ) == null )
		{
			return;
		}

		foreach ( GameObject go in m_FxPrefabs )
		{
			GameObject go2 = GameObject.Instantiate( go );

			go2.transform.parent = m_DynamicRoot;
			go2.transform.localPosition = Vector3.zero;
			go2.transform.localRotation = Quaternion.identity;
			go2.transform.localScale = Vector3.one;
			go2.transform.position = transform.position;
		}
	}
}
