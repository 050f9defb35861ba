using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GlyphData
{
    public string m_Char = "";
    public Mesh m_Mesh;

    public float Width
    {
        get
        {
            if (m_Mesh == null) return 0f;
            return (m_Mesh.bounds.extents.x * 2f);
        }
    }
}

/// <summary>
/// This class is used to hold all the character mesh data instances for an associated text font.
/// </summary>
public class TextGlyphData : ScriptableObject
{
    //The width of a space in meters for this font.
    public float m_SpaceWidth;

    //How much we should rotate glyphs.
    public float m_GlyphRotation;

    //Total glyph height, used to properly line feed.
    public float m_GlyphHeight;

    //A collection of Glyphs.
    public List<GlyphData> m_Glyphs;

    //Lookup table build as part of Initializes.
    private Dictionary<char, GlyphData> m_GlyphTable;

    public void Initialize()
    {
        m_GlyphTable = new Dictionary<char, GlyphData>();

        for (int i = 0; i < m_Glyphs.Count; ++i)
        {
            GlyphData data = m_Glyphs[i];
            
            if (data.m_Char.Length == 0) continue;

            char glyph = data.m_Char[0];

            GlyphData foundData = null;
            if (m_GlyphTable.TryGetValue(glyph, out foundData))
            {
                Debug.LogWarning("Duplicate glyph definition for " + glyph + " located at " + i);
                continue;
            }

            m_GlyphTable.Add(glyph, data);
        }
    }

    public GlyphData FindGlyph(char character)
    {
        GlyphData data = null;
        if (m_GlyphTable.TryGetValue(character, out data))
        {
            return data;
        }
        return null;
    }
}
