/*
 * A Unity button toggles a key-capture mode. A click while idle clears the shared sequence and
 * starts capture, and a second click or the release of any held key ends it. While capturing,
 * Update polls every Windows virtual key each frame, converts it with WinVk and reports new
 * presses through OnCapture. The sequence and key state are static, so all instances share them.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class CaptureButton : MonoBehaviour
{
	private enum CaptureState
	{
		Idle,
		Capturing
	}

	public class CaptureEvent : UnityEvent<List<int>>
	{
	}

	public class CaptureCompleteEvent : UnityEvent
	{
	}

	public readonly CaptureEvent OnCapture = new();
	public readonly CaptureCompleteEvent OnCaptureComplete = new();

	private CaptureState _captureState = CaptureState.Idle;
	public float spinnerRotationSpeed;
	public GameObject capturingSpinner;
	public GameObject idleLabel;
	public GameObject capturingLabel;

	private Button _button;

	/// <summary>
	/// OnCapture passes this same list object on every call, so listeners see it keep growing
	/// afterwards.
	/// </summary>
	private static readonly List<int> CapturedSequence = new();
	/// <summary>
	/// A keycode with no entry reads as up, so a key already held when capture starts counts as a
	/// new press on the first poll.
	/// </summary>
	private static readonly Dictionary<int, bool> KeyState = new();

	[DllImport("user32.dll")]
	private static extern short GetAsyncKeyState(int vKey);

	private void Start()
	{
		_button = GetComponent<Button>();
		_button.onClick.AddListener(OnClick);
		UpdateCaptureState();

		OpenCapture();
	}

	private static nint _display;

	private void OnClick()
	{
		switch (_captureState)
		{
			case CaptureState.Capturing:
			{
				CaptureComplete();
				break;
			}
			case CaptureState.Idle:
			{
				CaptureStart();
				break;
			}
		}
	}

	private void Update()
	{
		switch (_captureState)
		{
			case CaptureState.Idle:
				return;

			case CaptureState.Capturing:
				Capture();

				if (!capturingSpinner) break;
				var spinnerTransform = capturingSpinner.transform;
				var spinnerEulerAngles = spinnerTransform.localEulerAngles;
				// For example, at speed 90 and a 0.5 s frame, z goes from 350 to 395 % 360 = 35.
				spinnerEulerAngles.z = (spinnerEulerAngles.z + spinnerRotationSpeed * Time.deltaTime) % 360;
				spinnerTransform.localEulerAngles = spinnerEulerAngles;
				break;
		}
	}

	private void UpdateCaptureState()
	{
		if (idleLabel)
		{
			idleLabel.SetActive(_captureState == CaptureState.Idle);
		}

		if (capturingLabel)
		{
			capturingLabel.SetActive(_captureState == CaptureState.Capturing);
		}
	}

	private void CaptureStart()
	{
		CapturedSequence.Clear();
		KeyState.Clear();
		_captureState = CaptureState.Capturing;
		UpdateCaptureState();
	}

	private void CaptureUpdated(int kernelKeycode)
	{
		CapturedSequence.Add(kernelKeycode);
		OnCapture.Invoke(CapturedSequence);
	}

	private void CaptureComplete()
	{
		_captureState = CaptureState.Idle;
		UpdateCaptureState();
		OnCaptureComplete.Invoke();
	}


	/// <summary>
	/// Acts only on changes. Virtual keys that map to the same kernel keycode share one entry, so
	/// the later one in the poll overwrites it.
	/// </summary>
	private void HandleKeyState(int kernelKeycode, bool currentState)
	{
		var previousState = KeyState.GetValueOrDefault(kernelKeycode);
		KeyState[kernelKeycode] = currentState;

		if (currentState == previousState)
		{
			return;
		}

		if (currentState)
		{
			CaptureUpdated(kernelKeycode);
		}
		else
		{
			CaptureComplete();
		}
	}

	private static void OpenCapture()
	{
	}

	private void Capture()
	{
		for (var vk = 1; vk <= 254; vk++)
		{
			// The high bit of the returned short is set while the key is down.
			var isKeyDown = (GetAsyncKeyState(vk) & 0x8000) != 0;
			var kernelKeycode = WinVk.ToKernelKeycode(vk);
			HandleKeyState(kernelKeycode, isKeyDown);
		}
	}
}
