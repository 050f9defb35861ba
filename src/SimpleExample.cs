/*
 * Reads two gamepads through InControl without automatic device detection: devices sharing
 * FPSProfile are bound to joystick indexes 0 and 1, attached after InputManager.Setup, then
 * updated and logged every frame.
 */
using System;
using UnityEngine;
using InControl;


public class SimpleExample : MonoBehaviour
{
	public GameObject target;

	InputDevice pad0 = new UnityInputDevice( new FPSProfile(), 0 );
	InputDevice pad1 = new UnityInputDevice( new FPSProfile(), 1 );

	void Start()
	{
		// Setup and attach input devices manually, bypassing prereq system.
		// InputManager.AttachDevice was made public for this.
		InputManager.Setup();
		InputManager.AttachDevice( pad0 );
		InputManager.AttachDevice( pad1 );

		Debug.Log( "InControl (version " + InputManager.Version + ")" );
	}

	void Update()
	{
		InputManager.Update();

		Debug.Log(
			pad0.LeftStickX.Value + "\n" +
			pad0.LeftStickY.Value + "\n" +
			pad1.LeftStickX.Value + "\n" +
			pad1.LeftStickY.Value + "\n"
		);
	}
}
