using UnityEngine;

public class DestroyAfter : MonoBehaviour {

	public float m_Delay = 2f;
	
	// Use this for initialization
	void Start () {
		Destroy( gameObject, m_Delay );
	}
}
