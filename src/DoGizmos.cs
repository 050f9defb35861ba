using UnityEngine;

public class DoGizmos : MonoBehaviour {

	public static Ray ray;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDrawGizmos(){
		Gizmos.DrawRay (ray);
	}
}
