/*
 * Picks the left and right sprites of a small input-to-output graph from three settings: absolute,
 * invert and clamp mode. Each property setter, OnValidate and Start call UpdateSprites, which
 * looks up a pair of row indexes in a lazily built table and maps each index to a top, center or
 * bottom sprite. The table is indexed as [absolute][invert][clamp], with clamp mapped to -1, 0 or
 * 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Widget which represents the result of action data transform from X to O. Responsible for displaying icons for ActionStateFloat ranges and modifications.
/// </summary>
public class IoGraph : MonoBehaviour
{
    [Header("Image References")]
    public Image leftImage;
    public Image rightImage;

    [Header("Sprites")]
    public Sprite leftTop;
    public Sprite leftCenter;
    public Sprite leftBottom;
    public Sprite rightTop;
    public Sprite rightCenter;
    public Sprite rightBottom;

    /// <summary>
    /// Serialized so it can be set in the inspector; code should go through Invert so that the
    /// sprites refresh.
    /// </summary>
    [SerializeField]
    private bool invert;
    public bool Invert
    {
        get => invert;
        set
        {
            invert = value;
            UpdateSprites();
        }
    }
    
    [SerializeField]
    private bool absolute;
    public bool Absolute
    {
        get => absolute;
        set
        {
            absolute = value;
            UpdateSprites();
        }
    }

    [SerializeField]
    private ClampMode clamp;
    public ClampMode Clamp
    {
        get => clamp;
        set
        {
            clamp = value;
            UpdateSprites();
        }
    }

    /// <summary>
    /// Nested as absolute, then invert, then clamp index, giving a pair of row indexes (0 top, 1
    /// center, 2 bottom) for the left and right images.
    /// </summary>
    private Dictionary<bool, Dictionary<bool, Dictionary<int, Tuple<int, int>>>> _bindingGraphLookupTable;
    
    /// <summary>
    /// Runs when inspector values change, so the editor preview follows the serialized fields.
    /// </summary>
    private void OnValidate()
    {
        UpdateSprites();
    }

    void Start()
    {
        UpdateSprites();
    }

    private Dictionary<bool, Dictionary<bool, Dictionary<int, Tuple<int, int>>>> GetBindingGraphLookupTable()
    {
        // Built once per instance, on first use.
        if (_bindingGraphLookupTable != null) return _bindingGraphLookupTable;
        _bindingGraphLookupTable = new Dictionary<bool, Dictionary<bool, Dictionary<int, Tuple<int, int>>>>
        {
            [false] = new Dictionary<bool, Dictionary<int, Tuple<int, int>>>
            {
                [false] = new Dictionary<int, Tuple<int, int>>(),
                [true] = new Dictionary<int, Tuple<int, int>>(),
            },
            [true] = new Dictionary<bool, Dictionary<int, Tuple<int, int>>>
            {
                [false] = new Dictionary<int, Tuple<int, int>>(),
                [true] = new Dictionary<int, Tuple<int, int>>(),
            }
        };

        /* Base rules */
        _bindingGraphLookupTable[false][false][-1] = new Tuple<int, int>(2, 1);
        // Entries with absolute off. Example: invert off and clamp off give (2, 0), so the left
        // image is leftBottom and the right image is rightTop.
        _bindingGraphLookupTable[false][false][0] = new Tuple<int, int>(2, 0);
        _bindingGraphLookupTable[false][false][1] = new Tuple<int, int>(1, 0);
        _bindingGraphLookupTable[false][true][-1] = new Tuple<int, int>(1, 2);
        _bindingGraphLookupTable[false][true][0] = new Tuple<int, int>(0, 2);
        _bindingGraphLookupTable[false][true][1] = new Tuple<int, int>(0, 1);
        
        /* Modified rules */
        _bindingGraphLookupTable[true][false][-1] = new Tuple<int, int>(1, 1);
        // Entries with absolute on. Example: invert off and clamp off give (0, 0), so both images
        // use their top sprites.
        _bindingGraphLookupTable[true][false][0] = new Tuple<int, int>(0, 0);
        _bindingGraphLookupTable[true][false][1] = new Tuple<int, int>(0, 0);
        _bindingGraphLookupTable[true][true][-1] = new Tuple<int, int>(2, 2);
        _bindingGraphLookupTable[true][true][0] = new Tuple<int, int>(2, 2);
        _bindingGraphLookupTable[true][true][1] = new Tuple<int, int>(1, 1);

        return _bindingGraphLookupTable;
    }

    private void GetSprites(out Sprite left, out Sprite right)
    {
        // Turns the clamp mode into the table's third key; a value outside the three modes throws.
        var adjIdx = clamp switch {
          ClampMode.ClampNegative => -1,
          ClampMode.ClampOff => 0,
          ClampMode.ClampPositive => 1,
          _ => throw new ArgumentOutOfRangeException()
        };
        
        // Every combination of the two bools and three keys is filled in above, so this lookup
        // cannot miss.
        var idxs = GetBindingGraphLookupTable()[absolute][invert][adjIdx];

        left = idxs.Item1 switch
        {
          0 => leftTop,
          1 => leftCenter,
          2 => leftBottom,
          _ => throw new ArgumentOutOfRangeException()
        };

        right = idxs.Item2 switch
        {
          0 => rightTop,
          1 => rightCenter,
          2 => rightBottom,
          _ => throw new ArgumentOutOfRangeException()
        };
    }

    void UpdateSprites()
    {
        GetSprites(out var newLeft, out var newRight);
        // Null checks let the widget run with either image unassigned.
        if (leftImage) leftImage.sprite = newLeft;
        if (rightImage) rightImage.sprite = newRight;
    }
}
