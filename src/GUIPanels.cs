using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one launcher panel at a time: panels register under a name, and activating a name disables the panel
/// that was active and enables the named one.
/// </summary>
public static class GUIPanels
{
    private static Dictionary<string, MonoBehaviour> s_Panels = new Dictionary<string, MonoBehaviour>();
    private static MonoBehaviour s_Active;

    public static void Register(MonoBehaviour panel, string name)
    {
        s_Panels[name] = panel;
    }

    public static void Activate(string name)
    {
        // The named panel is enabled last, so that a panel opening another one from its OnEnable has the last word.
        MonoBehaviour opened;
        s_Panels.TryGetValue(name, out opened);
        if (s_Active != null)
            s_Active.enabled = false;
        s_Active = opened;
        if (opened != null)
            opened.enabled = true;
    }
}
