using TMPro;
using UnityEngine;

/// <summary>
/// Component which contains references to the Icon and Text labels
/// This is loaded as a pooled prefab in EndpointTile and used to display stacked icons and labels
/// </summary>
public class EndpointTileIconLabel : MonoBehaviour
{
    public TMP_Text label; /// Text label
    public TMP_Text icon;  /// Icon label - expects a Unicode value rather than referencing a sprite (mainly for text size/fg+bg color reasons)
}
