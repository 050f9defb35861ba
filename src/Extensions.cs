/*
 * General helpers: clearing or pooling a transform's children, applying an action to each item,
 * setting or clearing bits in a ulong, selecting a dropdown option by its text, and throwing when
 * a value is null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TMPro;
using UnityEngine;
using UnityEngine.Pool;

/// <summary>
/// Misc extension methods
/// </summary>
public static class Extensions
{
    public static void DestroyAllChildren(this Transform t)
    {
        // Walks from the last child down, so indexes stay valid whatever destruction does to the
        // child list.
        for (var index = t.childCount - 1; index >= 0; index--)
            UnityEngine.Object.Destroy(t.GetChild(index).gameObject);
    }

    public static void ReturnChildren<T>(this Transform t, ObjectPool<T> pool) where T : class
    {
        for (var index = t.childCount - 1; index >= 0; index--)
        {
            // A child is released only when its GameObject is itself a T, so other children stay
            // in place.
            if (t.GetChild(index).gameObject is T gObj)
                pool.Release(gObj);
        }
    }
    
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T obj in source)
            action(obj);
    }

    /// <summary>
    /// Example: 0b0101 with flag 0b0010 set gives 0b0111; with flag 0b0001 cleared it gives 0b0100.
    /// </summary>
    public static ulong WithFlag(this ulong self, ulong flag, bool state)
    {
        if (state)
            self |= flag;
        else
            self &= ~flag;
        return self;
    }
    
    private static int? IndexOf<T>(this List<T> self, Func<T, bool> predicate) {
        for(var i = 0; i < self.Count; i++)
            if(predicate(self[i]))
                return i;

        return null;
    }
    
    public static int? SelectByText(this TMP_Dropdown dropdown, string text)
    {
        // Finds the first option with exactly this text; the dropdown changes only on a match, and
        // null is returned otherwise.
        var idx = dropdown.options.IndexOf(data => data.text == text);
        if (idx != null) dropdown.value = (int) idx;
        return idx;
    }

    public static void AssertNotNull([NotNull] this object nullable)
    {
        if (nullable is null)
            throw new ArgumentNullException();
    }
}
