using UnityEngine;

public class dumplistener : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (FindObjectsOfType (typeof(AudioListener)).Length > 1) {
			GetComponent<AudioListener> ().enabled = false;
		} else {
			GetComponent<AudioListener> ().enabled = true;
		}
	}
}
