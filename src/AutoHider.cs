/*
 * Hides this object's renderer at start while the object itself stays active.
 */
using UnityEngine;

public class AutoHider : MonoBehaviour {
	// Use this for initialization
	void Start () {
		if(gameObject.GetComponent<Renderer>() != null){
			gameObject.GetComponent<Renderer>().enabled = false;
		}
	}
}
