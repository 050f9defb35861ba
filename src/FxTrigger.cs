/*
 * When a collider that belongs to a player enters the trigger, this spawns one instance of each
 * prefab at the trigger's position. Each instance is parented under the object tagged
 * DynamicEntities, which is looked up at Start.
 */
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

		foreach ( GameObject prefab in m_FxPrefabs )
		{
			GameObject fxObj = GameObject.Instantiate( prefab );

			// If no object had that tag, the parent is null and the effect sits at the scene root.
			fxObj.transform.parent = m_DynamicRoot;
			fxObj.transform.localPosition = Vector3.zero;
			fxObj.transform.localRotation = Quaternion.identity;
			fxObj.transform.localScale = Vector3.one;
			fxObj.transform.position = transform.position;
		}
	}
}
