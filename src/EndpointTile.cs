/*
 * Shows a tile's bindings as a stack of icon-and-text rows taken from an object pool. User
 * bindings are shown when that list is non-null; otherwise suggested bindings are shown. Setting
 * either list or calling SetBindings redraws the rows, but nothing is drawn until Start has built
 * the pool. Pointer enter and exit are forwarded to listeners through OnPointerEvent.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Pool;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Endpoint tile rendering and state behavior
/// Responsible for displaying data shown in the an endpoints tiles (which may include more than just labels)
/// </summary>
public class EndpointTile : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Prefab cloned by the pool for each row; if unset, Start leaves the pool null and the tile
    /// stays blank.
    /// </summary>
    public EndpointTileIconLabel iconLabelTemplate;
    /// <summary>
    /// Activated only while user bindings are being shown.
    /// </summary>
    public GameObject userSpecifiedBindingObject;
    public Transform hintLineStart;
    public EndpointTarget target;

    /// <summary>
    /// Null until Start runs, and stays null if the template is missing; UpdateLabels returns early
    /// while it is null.
    /// </summary>
    private ObjectPool<EndpointTileIconLabel> _labelPool;

    public enum PointerEventType
    {
        Enter,
        Exit,
    }
    
    public class PointerEvent : UnityEvent<EndpointTile, PointerEventType>  { }

    /// <summary>
    /// Raised with this tile and Enter or Exit, so one listener can serve many tiles.
    /// </summary>
    public readonly PointerEvent OnPointerEvent = new PointerEvent();

    public EndpointTarget? GetTarget() => this.target;

    public Vector3 GetHintLineStart()
    {
        // Without a marker, the tile's own local position is used.
        if (!hintLineStart) return transform.localPosition;
        // The marker's local offset is added to the tile's local position.
        return hintLineStart.localPosition + transform.localPosition;
    }

    /// <summary>
    /// A null value here means fall back to the suggested list.
    /// </summary>
    private List<Binding> _userBindings = new List<Binding>();
    public List<Binding> UserBindings
    {
        get => _userBindings;
        set
        {
            _userBindings = value; 
            UpdateLabels();
        }
    }

    private List<Binding> _suggestedBindings = new List<Binding>();
    public List<Binding> SuggestedBindings
    {
        get => _suggestedBindings;
        set
        {
            _suggestedBindings = value;
            UpdateLabels();
        }
    }

    /// <summary>
    /// Assigns both lists before a single redraw, instead of the two redraws the property setters
    /// would cause.
    /// </summary>
    public void SetBindings(List<Binding> suggestedBindings, List<Binding> userBindings)
    {
        this._suggestedBindings = suggestedBindings;
        this._userBindings = userBindings;
        UpdateLabels();
    }

    void Start()
    {
        if (iconLabelTemplate == null)
        {
            Debug.LogWarning("Binding Tile labels will be blank - `iconLabelTemplate` is null");
            return;
        }

        // Clones are parented to this tile. Get activates a row and Release deactivates it. With
        // collectionCheck on, releasing a row twice throws, and rows released beyond 20 pooled
        // ones are destroyed.
        _labelPool = new ObjectPool<EndpointTileIconLabel>(
            () => Instantiate(iconLabelTemplate, transform, true),
            (takenObject) => takenObject.gameObject.SetActive(true),
            (releasedObject) => releasedObject.gameObject.SetActive(false),
            Destroy,
            collectionCheck: true,
            defaultCapacity: 2,
            maxSize: 20);

        UpdateLabels();
    }

    /// <summary>
    /// Rows handed out by the last redraw, so the next redraw can return them all to the pool.
    /// </summary>
    private readonly Stack<EndpointTileIconLabel> _usedLabels = new Stack<EndpointTileIconLabel>();

    private void ReleaseUsedLabels()
    {
        foreach (var label in _usedLabels)
        {
            _labelPool?.Release(label);
        }

        _usedLabels.Clear();
    }

    /// <summary>
    /// Maps an action type to a glyph string for the icon text; Unknown gives "?" and any unlisted
    /// value gives "!".
    /// </summary>
    private static string XrActionTypeToIcon(XrActionType actionType)
    {
        return actionType switch
        {
            XrActionType.BooleanInput => "\ue913",
            XrActionType.FloatInput => "\ue9ec",
            XrActionType.Vector2FInput => "\ue021",
            XrActionType.PoseInput => "\ue84d",
            XrActionType.VibrationOutput => "\ue62d",
            XrActionType.Unknown => "?",
            _ => "!"
        };
    }

    private void UpdateLabels()
    {
        if (_labelPool == null) return;

        // An empty but non-null user list still counts as user, so the marker shows beside a
        // single "Unbound" row.
        var isUser = _userBindings != null;
        var bindings = isUser ? _userBindings : _suggestedBindings;

        if (userSpecifiedBindingObject)
            userSpecifiedBindingObject.SetActive(isUser);

        ReleaseUsedLabels();

        // Shows exactly one placeholder row so the tile never renders empty.
        if (bindings == null || bindings.Count == 0)
        {
            var label = _labelPool.Get();
            if (label.icon != null) label.icon.text = "";
            if (label.label != null)
            {
                label.label.text = "<i>Unbound</i>";
                label.label.color = Configurator.BelvoViaDarkWhite;
            }

            _usedLabels.Push(label);
            return;
        }

        foreach (var binding in bindings)
        {
            string icon, text;
            switch (binding.type)
            {
                case BindingType.Unknown:
                    icon = "?";
                    text = $"Unknown ({binding.type})";
                    break;

                case BindingType.New:
                    icon = "\ue421";
                    text = "new";
                    break;

                case BindingType.Standard:
                    // The returned bool is ignored, and actionType is used whatever the lookup
                    // found.
                    Configurator.GetInstance().TryGetActionType(binding.action ?? "", out var actionType);
                    icon = XrActionTypeToIcon(actionType.ToXrActionType());
                    text = binding.action ?? "";
                    break;

                case BindingType.Keyboard:
                    icon = "\uf028";
                    text = Keyboard.ScancodesToText((binding.scancodes ?? new List<byte>()).ToArray()); 
                    break;

                case BindingType.ScaleSet:
                    icon = "\ue3b5"; // set
                    // One decimal place: 2 shows as "Set Scale (2.0)".
                    text = $"Set Scale ({binding.value:#0.0})";
                    break;

                case BindingType.ScaleAdjust:
                    icon = "\ue3ca"; // adjust
                    // Signed format: 0.5 gives "+0.5", -1 gives "-1.0", and 0 gives "0".
                    text = $"Adjust Scale ({binding.value:+#0.0;-#0.0;0})";
                    break;

                default:
                    // Reached only for values outside the declared BindingType members.
                    throw new ArgumentOutOfRangeException();
            }

            var label = _labelPool.Get();
            if (label.icon != null) label.icon.text = icon;
            if (label.label != null)
            {
                label.label.text = text;
                label.label.color = Configurator.BelvoViaWhite;
            }

            _usedLabels.Push(label);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEvent.Invoke(this, PointerEventType.Enter);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        OnPointerEvent.Invoke(this, PointerEventType.Exit);
    }
}
