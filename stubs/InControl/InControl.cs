// Stand-in for the InControl input device library, plain code written for this project (src/InControl holds InputControlSource, InputDeviceManager, Logger).
// The keyboard is the only device. FPSProfile: W/S = LeftStickY +1/-1, D/A = LeftStickX +1/-1, E = Action1, Q = Action2,
// F = Action3, R = Action4, Return = Start (Space stays free for GameLifetime's reset). InputDevice.Buttons lists
// Start, Action1, Action2, Action3, Action4: Start is index 0, as src's MarbleMovement.ButtonId.START. Controls read
// UnityEngine.Input when asked, so they are current in every phase of a frame and InputManager.Update has nothing to
// sample; every device reads the keyboard.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public enum LogMessageType { Info, Warning, Error }

    public struct LogMessage
    {
        public string text;
        public LogMessageType type;
    }

    /// <summary>A button (one key) or an axis (positive key minus negative key).</summary>
    public class InputControl
    {
        readonly KeyCode m_Positive;
        readonly KeyCode m_Negative;

        public InputControl(KeyCode positive, KeyCode negative = KeyCode.None)
        {
            m_Positive = positive;
            m_Negative = negative;
        }

        public float Value { get { return (Held(m_Positive) ? 1f : 0f) - (Held(m_Negative) ? 1f : 0f); } }
        public bool IsPressed { get { return Value != 0f; } }
        public bool WasPressed { get { return IsPressed && (Input.GetKeyDown(m_Positive) || (m_Negative != KeyCode.None && Input.GetKeyDown(m_Negative))); } }

        static bool Held(KeyCode key) { return key != KeyCode.None && Input.GetKey(key); }
    }

    public class InputDevice
    {
        public string Name { get; protected set; }
        public InputControl LeftStickX { get; protected set; }
        public InputControl LeftStickY { get; protected set; }
        public InputControl Action1 { get; protected set; }
        public InputControl Action2 { get; protected set; }
        public InputControl Action3 { get; protected set; }
        public InputControl Action4 { get; protected set; }
        public InputControl[] Buttons { get; protected set; }

        public InputDevice(string name) { Name = name; }
    }

    /// <summary>Which key drives which control.</summary>
    public class FPSProfile
    {
        public string Name = "Keyboard";
        public KeyCode Up = KeyCode.W, Down = KeyCode.S, Left = KeyCode.A, Right = KeyCode.D;
        public KeyCode Action1 = KeyCode.E, Action2 = KeyCode.Q, Action3 = KeyCode.F, Action4 = KeyCode.R, Start = KeyCode.Return;
    }

    public class UnityInputDevice : InputDevice
    {
        /// <summary>The joystick index is only part of the name: there are no joysticks, the profile's keys are read.</summary>
        public UnityInputDevice(FPSProfile profile, int joystickIndex) : base(profile.Name + " " + joystickIndex)
        {
            LeftStickX = new InputControl(profile.Right, profile.Left);
            LeftStickY = new InputControl(profile.Up, profile.Down);
            Action1 = new InputControl(profile.Action1);
            Action2 = new InputControl(profile.Action2);
            Action3 = new InputControl(profile.Action3);
            Action4 = new InputControl(profile.Action4);
            Buttons = new[] { new InputControl(profile.Start), Action1, Action2, Action3, Action4 };
        }
    }

    public static class InputManager
    {
        public static readonly string Version = "1.0 (keyboard stand-in)";

        static readonly List<InputDevice> s_Devices = new List<InputDevice>();

        public static IReadOnlyList<InputDevice> Devices { get { return s_Devices; } }

        public static event Action<InputDevice> OnDeviceAttached;
        public static event Action<InputDevice> OnDeviceDetached;

        /// <summary>Detaches the devices of an earlier Setup and attaches the keyboard.</summary>
        public static void Setup()
        {
            while (s_Devices.Count > 0)
            {
                var device = s_Devices[s_Devices.Count - 1];
                s_Devices.RemoveAt(s_Devices.Count - 1);
                if (OnDeviceDetached != null) { OnDeviceDetached(device); }
            }
            AttachDevice(new UnityInputDevice(new FPSProfile(), 0));
        }

        public static void Update() { }

        public static void AttachDevice(InputDevice device)
        {
            if (s_Devices.Contains(device)) { return; }
            s_Devices.Add(device);
            if (OnDeviceAttached != null) { OnDeviceAttached(device); }
        }
    }
}
