using System;

/// <summary>
/// Kind of a binding, written to and read from the `type` key of a profile's binding
/// </summary>
public enum BindingType
{
    Unknown,
    New,
    Standard,
    Keyboard,
    ScaleSet,
    ScaleAdjust
}

/// <summary>
/// Clamping of an input's value, stored in a binding's flags (ClampNegative / ClampPositive bits)
/// </summary>
public enum ClampMode
{
    ClampOff,
    ClampNegative,
    ClampPositive
}

/// <summary>
/// Whether a scale binding sets the scale or adjusts it
/// </summary>
public enum ScaleMode
{
    Set,
    Adjust
}

/// <summary>
/// The hand holding the wand; the hand radio's first button is Left, its second Right
/// </summary>
public enum WandHand
{
    Left,
    Right
}

/// <summary>
/// An input or output endpoint of the wand (its OpenXR path is in EndpointAndHand)
/// </summary>
public enum EndpointTarget
{
    Unknown,
    ButtonA,
    ButtonB,
    ButtonX,
    ButtonY,
    Button1,
    Button2,
    Button3,
    Trigger,
    ThumbstickHorizontal,
    ThumbstickVertical,
    ThumbstickBoth,
    PoseAim,
    PoseGrip,
    Haptic
}

/// <summary>
/// OpenXR action types, valued as the action type codes of the actions file (see XrActionTypeExt)
/// </summary>
public enum XrActionType
{
    Unknown = 0,
    BooleanInput = 1,
    FloatInput = 2,
    Vector2FInput = 3,
    PoseInput = 4,
    VibrationOutput = 100
}

public enum LoadProfileError
{
    FailedToGetT5Paths,
    NotFound
}

public enum SaveProfileError
{
    FailedToGetT5Paths,
    FailedToSave
}

public partial class Binding
{
    /// <summary>
    /// Bits of `Binding.flags`, as BindingEntry sets them
    /// </summary>
    [Flags]
    public enum BindingFlags : ulong
    {
        Absolute = 1,
        Invert = 2,
        ClampPositive = 4,
        ClampNegative = 8
    }
}
