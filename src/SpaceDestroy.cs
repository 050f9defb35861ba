/*
 * Defines a component whose Start and Update do nothing.
 */
using UnityEngine;

public class SpaceDestroy : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
