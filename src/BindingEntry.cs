/*
 * Edits one binding as a row of controls: a mode radio chooses between an XR action, a captured
 * key combination or a scale value, and toggles and a radio set the absolute, invert and clamp
 * flags. Each control handler derives a new binding from _binding and passes it to the owning
 * BindingConfigPanel, which saves it and rebuilds every row, so a row can be reused for another
 * binding right after it reports a change. SetEndpointTarget decides which actions, modes and
 * flags the target allows and fills the action dropdown, which SetBinding needs when it selects an
 * action by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class BindingEntry : MonoBehaviour
{
    /// <summary>
    /// Owner that saves edits; when it is null the handlers report nothing, and some return before
    /// changing _binding.
    /// </summary>
    public BindingConfigPanel bindingConfigPanel;

    [Header("Binding Type Buttons")]
    public RadioButton   bindingModeRadio;
    public Button        bindingModeActionButton;
    public Button        bindingModeKeyboardButton;
    public Button        bindingModeScaleButton;
    public Button        deleteBindingButton;

    [Header("Binding Type Panels")]
    public GameObject   actionConfigPanel;
    public GameObject   keyboardConfigPanel;
    public GameObject   scaleConfigPanel;

    [Header("Action Binding Controls")]
    public TMP_Dropdown actionDropdown;

    [Header("Keyboard Binding Controls")]
    public CaptureButton    captureButton;
    public TMP_Text         captureText;

    [Header("Scale Binding Controls")]
    public RadioButton      scaleModeRadio;
    public Button           scaleModeSetButton;
    public Button           scaleModeAdjustButton;
    public GameObject       scaleModeSetLabel;
    public GameObject       scaleModeAdjustLabel;
    public TMP_InputField   scaleInputField;

    [Header("I/O Flags")]
    public Toggle   invertToggle;
    public Toggle   absoluteToggle;
    public RadioButton      clampRadio;
    public Button           clampNegativeButton;
    public Button           clampOffButton;
    public Button           clampPositiveButton;
    public IoGraph          ioGraph;

    /// <summary>
    /// Scale used when switching to a scale mode and shown when a scale binding has no value.
    /// </summary>
    public float defaultScaleValue = 1f;

    Binding _binding = Binding.ForNew();
    /// <summary>
    /// Names offered in actionDropdown, in the same order as its options, so a dropdown index is
    /// also an index here; null when Configurator returns no action list.
    /// </summary>
    List<string> _actions;
    /// <summary>
    /// Action types the endpoint accepts, set by SetEndpointTarget; empty until then, so
    /// PopulateActions lists no actions.
    /// </summary>
    List<XrActionType> _compatibleTypes = new List<XrActionType>();

    /// <summary>
    /// Hooks each control to its handler; a missing inspector reference logs an error and leaves
    /// only that control unhooked.
    /// </summary>
    public void Start()
    {
        // Binding type switcher
        if (bindingModeRadio == null)
        {
            Debug.LogError("Couldn't listen for changes to binding mode - `bindingModeRadio` is null");
        }
        else
        {
            // Index 0 is action, 1 is keyboard and 2 is scale; any other index throws. The new
            // mode starts empty: the first compatible action or an empty name, no keys, or the
            // default scale.
            bindingModeRadio.OnValueChanged.AddListener(idx =>
            {
                Binding binding;

                switch (idx)
                {
                    case 0:
                        // Binding type is: Action
                        binding = _binding.AsStandard(null, (_actions?.Count > 0 ? _actions.First() : null) ?? "");
                        break;

                    case 1:
                        // Binding type is: Keyboard
                        binding = _binding.AsKeyboard(null, new List<byte>());
                        break;

                    case 2:
                        // Binding type is: Scale
                        binding = _binding.AsScaleSet(null, defaultScaleValue);
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(idx), idx, null);
                }

                // Passing true makes SetBinding save the new mode through the panel, which
                // rebuilds the rows.
                SetBinding(binding, true);
            });
        }


        // Delete binding
        if (deleteBindingButton == null)
        {
            Debug.LogError("Couldn't listen for delete binding button click - `deleteBindingButton` is null");
        }
        else
        {
            deleteBindingButton.onClick.AddListener(OnDeleteBinding);
        }


        // Action binding mode - Action dropdown
        if (actionDropdown == null)
        {
            Debug.LogError("Couldn't listen for action dropdown change event - `actionDropdown` is null");
        }
        else
        {
            actionDropdown.onValueChanged.AddListener(OnActionChanged);
        }


        // Keyboard binding mode - Keyboard capture buttons
        if (captureButton == null)
        {
            Debug.LogError("Couldn't listen for capture keyboard button click - `captureKeyboardButton` is null");
        }
        else
        {
            // OnCapture updates this row while keys are captured; only OnCaptureComplete saves, so
            // the list is rebuilt once per capture.
            captureButton.OnCapture.AddListener(OnKeyboardCapture);
            captureButton.OnCaptureComplete.AddListener(OnKeyboardCaptureComplete);
        }


        // Scale binding mode - Scale mode radio
        if (scaleModeRadio == null)
        {
            Debug.LogError("Couldn't listen for scale mode radio click - `scaleModeRadio` is null");
        }
        else
        {
            scaleModeRadio.OnValueChanged.AddListener(value =>
            {
                ScaleMode mode;
                switch (value)
                {
                    case 0:
                        // Scale mode is: Set
                        mode = ScaleMode.Set;
                        break;

                    case 1:
                        // Scale mode is: Adjust
                        mode = ScaleMode.Adjust;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }

                SetScaleMode(mode);
            });
        }


        // Scale binding mode - Scale value input field
        if (scaleInputField == null)
        {
            Debug.LogError("Couldn't listen for scale value change - `scaleInputField` is null");
        }
        else
        {
            // onEndEdit means the text is parsed once when editing finishes, not on each
            // keystroke.
            scaleInputField.onEndEdit.AddListener(OnScaleValueChanged);
        }


        // Flag - Absolute toggle
        if (absoluteToggle == null)
        {
            Debug.LogError("Couldn't listen for absolute flag toggle event - `absoluteToggle` is null");
        }
        else
        {
            absoluteToggle.onValueChanged.AddListener(SetFlagAbsolute);
        }


        // Flag - Invert toggle
        if (invertToggle == null)
        {
            Debug.LogError("Couldn't listen for invert flag toggle event - `invertToggle` is null");
        }
        else
        {
            invertToggle.onValueChanged.AddListener(SetFlagInvert);
        }


        // Flag - Clamp radio
        if (clampRadio == null)
        {
            Debug.LogError("Couldn't listen for clamp flag radio click - `clampRadio` is null");
        }
        else
        {
            // Index 0 clamps negative, 1 turns clamping off and 2 clamps positive; any other index
            // throws.
            clampRadio.OnValueChanged.AddListener(value =>
            {
                ClampMode mode;
                switch (value)
                {
                    case 0:
                        // Clamp mode is: Negative
                        mode = ClampMode.ClampNegative;
                        break;

                    case 1:
                        // Clamp mode is: Off
                        mode = ClampMode.ClampOff;
                        break;

                    case 2:
                        // Clamp mode is: Positive
                        mode = ClampMode.ClampPositive;
                        break;

                    default:
                        throw new ArgumentOutOfRangeException(nameof(value), value, null);
                }

                SetFlagClamp(mode);
            });
        }

        // Actions are listed before the binding is shown, so SetActionBinding can find the action
        // by name; this also re-applies a binding the panel set before Start ran.
        PopulateActions();
        SetBinding(_binding, false);
    }

    void PopulateActions()
    {
        // Without the dropdown or a panel, _actions keeps whatever it held before.
        if (actionDropdown == null || bindingConfigPanel == null)
            return;

        var xrActions = Configurator.GetInstance().GetActions();
        if (xrActions == null)
        {
            _actions = null;

            return;
        }

        var actions = new List<string>();
        // Keeps only actions whose converted type is in _compatibleTypes; for the Haptic target,
        // for example, only vibration outputs remain.
        foreach (var (name, type) in xrActions)
        {
            if (_compatibleTypes.Contains(type.ToXrActionType()))
                actions.Add(name);
        }

        _actions = actions;
        actionDropdown.options = actions.Select(action => new TMP_Dropdown.OptionData(action)).ToList();
    }

    void OnDeleteBinding()
    {
        // The panel removes the binding at this row's sibling index and rebuilds the column.
        if (bindingConfigPanel != null)
            bindingConfigPanel.RemoveBinding(this);
    }

    void OnActionChanged(int selectedIndex)
    {
        if (_actions == null || bindingConfigPanel == null)
            return;

        // selectedIndex indexes _actions directly because PopulateActions builds the options from
        // _actions in the same order.
        var action = _actions[selectedIndex];
        _binding = _binding.AsStandard(action, action);
        bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void OnKeyboardCapture(List<int> keyCodes)
    {
        if (bindingConfigPanel == null)
            return;

        // Key codes become scancodes and the label updates at once, but the panel only receives
        // the result in OnKeyboardCaptureComplete.
        var scancodes = new List<byte>(Keyboard.KeyCodesToScancodes(keyCodes.ToArray()).ToArray());
        _binding = _binding.AsKeyboard(new List<byte>(scancodes), scancodes);

        if (captureText)
            captureText.text = Keyboard.ScancodesToText(scancodes.ToArray());
    }

    void OnKeyboardCaptureComplete()
    {
        if (bindingConfigPanel == null)
            return;

        bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void SetScaleMode(ScaleMode mode)
    {
        if (scaleModeSetLabel)
            scaleModeSetLabel.SetActive(mode == ScaleMode.Set);

        if (scaleModeAdjustLabel)
            scaleModeAdjustLabel.SetActive(mode == ScaleMode.Adjust);

        switch (mode)
        {
            case ScaleMode.Set:
                // Re-selecting the current mode returns here, keeping its value and sending
                // nothing to the panel.
                if (_binding.type == BindingType.ScaleSet)
                    return;

                // Switching between Set and Adjust carries the current value over.
                _binding = _binding.AsScaleSet(_binding.value, defaultScaleValue);

                break;

            case ScaleMode.Adjust:
                if (_binding.type == BindingType.ScaleAdjust)
                    return;

                _binding = _binding.AsScaleAdjust(_binding.value, defaultScaleValue);

                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
        }

        if (bindingConfigPanel != null)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void OnScaleValueChanged(string value)
    {
        // Use a scale of 1 if none is provided
        if (!float.TryParse(value, out var scale))
            scale = 1f;

        // An Adjust binding stays Adjust; any other type becomes ScaleSet with the parsed value.
        _binding = _binding.type == BindingType.ScaleAdjust
            ? _binding.AsScaleAdjust(scale, defaultScaleValue)
            : _binding.AsScaleSet(scale, defaultScaleValue);

        if (bindingConfigPanel != null)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void SetFlagAbsolute(bool value)
    {
        _binding = _binding.WithFlags(_binding.flags.WithFlag((ulong) Binding.BindingFlags.Absolute, value));
        UpdateIoGraph();

        if (bindingConfigPanel != null)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void SetFlagInvert(bool value)
    {
        _binding = _binding.WithFlags(_binding.flags.WithFlag((ulong) Binding.BindingFlags.Invert, value));
        UpdateIoGraph();

        if (bindingConfigPanel != null)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void SetFlagClamp(ClampMode mode)
    {
        // Each clamp bit is passed true only for its own mode, so Negative and Positive each pass
        // false for the other bit and Off passes false for both.
        var flags = _binding.flags
            .WithFlag((ulong) Binding.BindingFlags.ClampNegative, mode == ClampMode.ClampNegative)
            .WithFlag((ulong) Binding.BindingFlags.ClampPositive, mode == ClampMode.ClampPositive);
        _binding = _binding.WithFlags(flags);
        
        UpdateIoGraph();

        if (bindingConfigPanel != null)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void UpdateIoGraph()
    {
        // The graph only reads the flags, so it is refreshed after every flag change and in
        // SetBinding.
        if (ioGraph == null)
            return;

        ioGraph.Absolute = _binding.flagsAbsolute;
        ioGraph.Invert = _binding.flagsInvert;
        ioGraph.Clamp = _binding.flagsClampMode;
    }

    void SetModeButtonRadio(Binding binding)
    {
        if (bindingModeRadio == null)
            return;

        // New and Unknown select no mode button, and both scale types select the single scale
        // button; any other type throws.
        bindingModeRadio.SetSelection(binding.type switch
        {
            BindingType.Unknown => null,
            BindingType.New => null,
            BindingType.Standard => bindingModeActionButton,
            BindingType.Keyboard => bindingModeKeyboardButton,
            BindingType.ScaleSet => bindingModeScaleButton,
            BindingType.ScaleAdjust => bindingModeScaleButton,
            _ => throw new ArgumentOutOfRangeException(nameof(binding.type), binding.type, null)
        }, false);
    }

    void SetActionBinding(Binding binding)
    {
        // Matched by name against the options that PopulateActions filled for the current
        // endpoint.
        if (actionDropdown != null && binding.action != null)
            actionDropdown.SelectByText(binding.action);
    }

    void SetKeyboardBinding(Binding binding)
    {
        // A binding without scancodes shows the text for an empty list.
        if (captureText)
            captureText.text = Keyboard.ScancodesToText((binding.scancodes ?? new List<byte>()).ToArray());
    }

    void SetScaleBinding(Binding binding)
    {
        if (scaleModeRadio != null)
        {
            var isSet = binding.type == BindingType.ScaleSet;
            // If this selection raises the radio's change event, SetScaleMode finds the type
            // already matching and returns without saving.
            scaleModeRadio.SetSelection(isSet ? scaleModeSetButton : scaleModeAdjustButton, true);
        }

        if (scaleInputField != null)
            scaleInputField.text = $"{binding.value ?? defaultScaleValue}";
    }


    /// <summary>
    /// Shows the binding in every control; with triggerUpdate false nothing is saved, which is how
    /// the panel fills rows during a rebuild.
    /// </summary>
    public void SetBinding(Binding binding, bool triggerUpdate)
    {
        _binding = binding;

        SetModeButtonRadio(binding);
        UpdateIoGraph();

        var hasScaleValue = binding.type is BindingType.ScaleSet or BindingType.ScaleAdjust;

        // Swap binding type config panels
        if (actionConfigPanel)
            actionConfigPanel.SetActive(_binding.type == BindingType.Standard);

        if (keyboardConfigPanel)
            keyboardConfigPanel.SetActive(_binding.type == BindingType.Keyboard);

        if (scaleConfigPanel)
            scaleConfigPanel.SetActive(hasScaleValue);

        // New and Unknown show no config panel and fill no mode controls; a type outside the
        // listed ones throws.
        switch (binding.type)
        {
            case BindingType.Unknown:
            case BindingType.New:
                break;

            case BindingType.Standard:
                SetActionBinding(binding);

                break;

            case BindingType.Keyboard:
                SetKeyboardBinding(binding);

                break;

            case BindingType.ScaleSet:
            case BindingType.ScaleAdjust:
                SetScaleBinding(binding);

                break;

            default:
                throw new ArgumentOutOfRangeException();
        }

        SetFlags();

        // Without a panel the row still shows the binding, but nothing is laid out again or saved.
        if (!bindingConfigPanel)
            return;

        bindingConfigPanel.RefreshLayout();

        // Saving makes the panel rebuild every row, so this row may have been released or reused
        // when the call returns.
        if (triggerUpdate)
            bindingConfigPanel.UpdateBinding(this, _binding);
    }

    void SetFlags()
    {
        if (absoluteToggle != null)
            absoluteToggle.isOn = _binding.flagsAbsolute;


        if (invertToggle != null)
            invertToggle.isOn = _binding.flagsInvert;


        if (clampRadio == null)
            return;

        // Any clamp value not listed shows the Off button.
        clampRadio.SetSelection(_binding.flagsClampMode switch
        {
            ClampMode.ClampNegative => clampNegativeButton,
            ClampMode.ClampOff => clampOffButton,
            ClampMode.ClampPositive => clampPositiveButton,
            _ => clampOffButton
        }, false);
    }

    void SetCompatibleActionTypes(EndpointTarget endpointTarget)
    {
        // Button, trigger and single-axis thumbstick targets take boolean or float actions, the
        // two-axis thumbstick takes 2D vectors, the poses take poses and Haptic takes vibration
        // outputs; Unknown and any other target take none.
        _compatibleTypes = endpointTarget switch
        {
            EndpointTarget.Unknown => new List<XrActionType>(),
            EndpointTarget.ButtonA => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ButtonB => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ButtonX => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ButtonY => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.Button1 => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.Button2 => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.Button3 => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.Trigger => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ThumbstickHorizontal => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ThumbstickVertical => new List<XrActionType> {XrActionType.BooleanInput, XrActionType.FloatInput},
            EndpointTarget.ThumbstickBoth => new List<XrActionType> {XrActionType.Vector2FInput},
            EndpointTarget.PoseAim => new List<XrActionType> {XrActionType.PoseInput},
            EndpointTarget.PoseGrip => new List<XrActionType> {XrActionType.PoseInput},
            EndpointTarget.Haptic => new List<XrActionType> {XrActionType.VibrationOutput},
            _ => new List<XrActionType>()
        };

        // Keyboard and scale modes stay clickable only where boolean or float actions fit, i.e.
        // the buttons, trigger and single thumbstick axes.
        var hasSticky = _compatibleTypes.Contains(XrActionType.BooleanInput)
                        || _compatibleTypes.Contains(XrActionType.FloatInput);

        if (bindingModeKeyboardButton)
            bindingModeKeyboardButton.interactable = hasSticky;

        if (bindingModeScaleButton)
            bindingModeScaleButton.interactable = hasSticky;

        // The dropdown is rebuilt for the new set of types.
        PopulateActions();
    }

    public void SetEndpointTarget(EndpointTarget endpointTarget)
    {
        SetCompatibleActionTypes(endpointTarget);

        // Invert is offered for buttons, trigger and thumbsticks, and absolute only for the
        // trigger and thumbsticks; an unlisted target throws here, after SetCompatibleActionTypes
        // has already fallen back to no actions.
        var canUseInvert = endpointTarget switch
        {
            EndpointTarget.Unknown => false,
            EndpointTarget.ButtonA => true,
            EndpointTarget.ButtonB => true,
            EndpointTarget.ButtonX => true,
            EndpointTarget.ButtonY => true,
            EndpointTarget.Button1 => true,
            EndpointTarget.Button2 => true,
            EndpointTarget.Button3 => true,
            EndpointTarget.Trigger => true,
            EndpointTarget.ThumbstickHorizontal => true,
            EndpointTarget.ThumbstickVertical => true,
            EndpointTarget.ThumbstickBoth => true,
            EndpointTarget.PoseAim => false,
            EndpointTarget.PoseGrip => false,
            EndpointTarget.Haptic => false,
            _ => throw new ArgumentOutOfRangeException(nameof(endpointTarget), endpointTarget, null)
        };

        var canUseAbsolute = endpointTarget switch
        {
            EndpointTarget.Unknown => false,
            EndpointTarget.ButtonA => false,
            EndpointTarget.ButtonB => false,
            EndpointTarget.ButtonX => false,
            EndpointTarget.ButtonY => false,
            EndpointTarget.Button1 => false,
            EndpointTarget.Button2 => false,
            EndpointTarget.Button3 => false,
            EndpointTarget.Trigger => true,
            EndpointTarget.ThumbstickHorizontal => true,
            EndpointTarget.ThumbstickVertical => true,
            EndpointTarget.ThumbstickBoth => true,
            EndpointTarget.PoseAim => false,
            EndpointTarget.PoseGrip => false,
            EndpointTarget.Haptic => false,
            _ => throw new ArgumentOutOfRangeException(nameof(endpointTarget), endpointTarget, null)
        };

        if (absoluteToggle)
            absoluteToggle.interactable = canUseAbsolute;

        // Clamping is enabled for the same targets as absolute.
        if (clampRadio)
            clampRadio.Interactable = canUseAbsolute;

        if (invertToggle)
            invertToggle.interactable = canUseInvert;
    }
}
