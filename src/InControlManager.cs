/*
 * Sets up InControl's input manager once and logs devices as they attach and detach. It advances
 * the input state on each physics step rather than each frame.
 */
using UnityEngine;
using System;
using InControl;

public class InControlManager : MonoBehaviour
{
	void Start() {
		InputManager.Setup();
		InputManager.OnDeviceAttached += inputDevice => { Debug.Log( "Attached: " + inputDevice.Name ); };
		InputManager.OnDeviceDetached += inputDevice => { Debug.Log( "Detached: " + inputDevice.Name ); };
		Debug.Log( "InControl (version " + InputManager.Version + ")" );
	}

	void FixedUpdate() {
		InputManager.Update();
	}
	
	void Update() {

	}
}
