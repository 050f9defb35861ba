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
        // The named panel is enabled last, so that a panel opening another one from its OnEnable has the last word.
        MonoBehaviour opened = null;
        foreach (KeyValuePair<string, MonoBehaviour> entry in s_Panels)
        {
            if (entry.Value == null)
                continue;
            if (entry.Key == name)
                opened = entry.Value;
            else
                entry.Value.enabled = false;
        }
        if (opened != null)
            opened.enabled = true;
    }
}
