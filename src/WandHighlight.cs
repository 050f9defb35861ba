using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the wand of the hand being configured and highlights the part of it that an endpoint belongs to.
/// The highlighted part's position is where the hint line from an endpoint tile ends.
/// </summary>
public class WandHighlight : MonoBehaviour
{
    /// <summary>
    /// An endpoint's highlight object on each hand's wand, placed on the part of the wand it belongs to
    /// </summary>
    [Serializable]
    public class Part
    {
        public EndpointTarget target;
        public GameObject leftHighlight;
        public GameObject rightHighlight;
    }

    public GameObject leftWand;
    public GameObject rightWand;
    public List<Part> parts = new List<Part>();
    public WandHand hand = WandHand.Right;

    private EndpointTarget? _target;

    private void Start()
    {
        Apply();
    }

    public void SetWandHand(WandHand newHand)
    {
        hand = newHand;
        Apply();
    }

    public void SetHighlightTarget(EndpointTarget? target)
    {
        _target = target;
        Apply();
    }

    /// <summary>
    /// World position of the highlighted part on the shown wand, or null when nothing is highlighted
    /// </summary>
    public Vector3? GetHintLineEnd()
    {
        foreach (var part in parts)
        {
            var highlight = hand == WandHand.Left ? part.leftHighlight : part.rightHighlight;
            if (part.target == _target && highlight != null && highlight.activeInHierarchy)
                return highlight.transform.position;
        }

        return null;
    }

    private void Apply()
    {
        if (leftWand != null)
            leftWand.SetActive(hand == WandHand.Left);

        if (rightWand != null)
            rightWand.SetActive(hand == WandHand.Right);

        foreach (var part in parts)
        {
            if (part.leftHighlight != null)
                part.leftHighlight.SetActive(part.target == _target);

            if (part.rightHighlight != null)
                part.rightHighlight.SetActive(part.target == _target);
        }
    }
}
