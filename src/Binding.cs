/*
 * Immutable record of one binding: a type tag, a flags bitmask and one payload, which is an action
 * path, scancodes or a scale value. Instances come from the For* factories and are reshaped with
 * WithFlags or the As* methods, each returning a new Binding. Equality and hashing use all five
 * fields, and the flag properties decode the bitmask into absolute, invert and clamp settings.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Binding between a controller input and an OpenXR Action
/// Actions can bind to multiple sources, and sources can be bound to multiple actions
/// Nicely aligns with the `Dictionary<string, List<Binding>>` and `List<Dictionary<string, List<Binding>>>` model we already use
/// </summary>
[Serializable]
public partial class Binding
{
    [Newtonsoft.Json.JsonProperty(Order = 41)]
    public readonly BindingType type = BindingType.Unknown;
    [Newtonsoft.Json.JsonProperty(Order = 42)]
    public readonly ulong flags;
    [Newtonsoft.Json.JsonProperty(Order = 43)]
    public readonly string action;
    [Newtonsoft.Json.JsonProperty(Order = 44)]
    public readonly List<byte> scancodes;
    [Newtonsoft.Json.JsonProperty(Order = 45)]
    public readonly float? value;

    /// <summary>
    /// Private, so outside code builds bindings through the factories, which leave payloads unused
    /// by the type as null.
    /// </summary>
    private Binding(BindingType type, ulong flags = 0, string action = null, List<byte> scancodes = null, float? value = null)
    {
        this.type = type;
        this.flags = flags;
        this.action = action;
        this.scancodes = scancodes;
        this.value = value;
    }

    protected bool Equals(Binding other)
    {
        // Scancodes go through static object.Equals, which compares List instances by reference,
        // so two bindings holding separate lists with the same bytes are not equal.
        return type == other.type && flags == other.flags && action == other.action && Equals(scancodes, other.scancodes) && value.Equals(other.value);
    }

    public override bool Equals(object obj)
    {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        // Requires the exact same runtime type, so a subclass instance never equals a plain
        // Binding.
        return obj.GetType() == GetType() && Equals((Binding) obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine((int) type, flags, action, scancodes, value);
    }
    
    public static Binding ForNew() => new Binding(BindingType.New);
    public static Binding ForStandard(string action) => new Binding(BindingType.Standard, 0, action);
    public static Binding ForKeyboard(List<byte> scancodes) => new Binding(BindingType.Keyboard, 0, null, scancodes);
    public static Binding ForScaleSet(float scale) => new Binding(BindingType.ScaleSet, 0, null, null, scale);
    public static Binding ForScaleAdjust(float scale) => new Binding(BindingType.ScaleAdjust, 0, null, null, scale);

    public Binding WithFlags(ulong newFlags)                                                  => new Binding(type, newFlags, action, scancodes, value);
    /// <summary>
    /// Changes the type but keeps flags and the other payloads; the action is the argument, else
    /// the current action, else the default. Example: AsStandard(null, "/a") on a keyboard binding
    /// with no action gives a standard binding with action "/a".
    /// </summary>
    public Binding AsStandard(string newAction, string defaultAction)                         => new Binding(BindingType.Standard, flags, newAction ?? action ?? defaultAction, scancodes, value);
    public Binding AsKeyboard(List<byte> newScancodes, List<byte> defaultScancodes)           => new Binding(BindingType.Keyboard, flags, action, newScancodes ?? scancodes ?? defaultScancodes, value);
    /// <summary>
    /// Uses the same fallback for the value: AsScaleSet(null, 1f) on a binding holding 0.5 keeps
    /// 0.5.
    /// </summary>
    public Binding AsScaleSet(float? newValue, float defaultValue)                            => new Binding(BindingType.ScaleSet, flags, action, scancodes, newValue ?? value ?? defaultValue);
    public Binding AsScaleAdjust(float? newValue, float defaultValue)                         => new Binding(BindingType.ScaleAdjust, flags, action, scancodes, newValue ?? value ?? defaultValue);

    public bool flagsAbsolute => (flags & (ulong) BindingFlags.Absolute) != 0;
    public bool flagsInvert => (flags & (ulong) BindingFlags.Invert) != 0;

    public ClampMode flagsClampMode
    {
        get
        {
            if ((flags & (ulong) BindingFlags.ClampNegative) != 0)
                return ClampMode.ClampNegative;
            // ClampNegative is tested first, so it wins when both clamp bits are set; with neither
            // bit set the result is ClampOff.
            return (flags & (ulong) BindingFlags.ClampPositive) != 0 ? ClampMode.ClampPositive : ClampMode.ClampOff;
        }
    }
}
