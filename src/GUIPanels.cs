using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one launcher panel at a time: panels register under a name, and activating a name enables
/// that panel and disables every other one.
/// </summary>
public static class GUIPanels
{
    private static Dictionary<string, MonoBehaviour> s_Panels = new Dictionary<string, MonoBehaviour>();

    public static void Register(MonoBehaviour panel, string name)
    {
        s_Panels[name] = panel;
    }

    public static void Activate(string name)
    {
        foreach (KeyValuePair<string, MonoBehaviour> entry in s_Panels)
        {
            if (entry.Value != null)
            {
                entry.Value.enabled = entry.Key == name;
            }
        }
    }
}
