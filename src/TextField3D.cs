/*
 * Renders a string as 3D glyph meshes, one child object per character, laid out left to right from
 * glyph widths and padding. Setting Text marks the field dirty, and LateUpdate rebuilds the layout
 * at most once per frame. The glyph pool grows to the text length and never shrinks; surplus
 * children just lose their mesh. Text may hold {hex} colour tags and the backslash escapes \n and
 * \t, which take a pool slot each but draw nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextField3D : MonoBehaviour 
{
    public TextGlyphData m_GlyphData;
    public Material m_Material;

    /// <summary>
    /// Gap added after every drawn glyph and every space.
    /// </summary>
    public float m_GlyphPadding;
    /// <summary>
    /// Extra vertical gap added below each line, on top of the glyph height.
    /// </summary>
    public float m_NewLinePadding;

    public string m_InternalText;
    public bool m_Dirty;

    //Whether to convert the string to upper case when processing Add case sensitivity.
    public bool m_IgnoreCasing = true;

    /// <summary>
    /// Running horizontal advance of the last layout, summed from glyph widths, spaces and padding.
    /// </summary>
    public float stringWidth;

    public string Text
    {
        get { return m_InternalText; }
        set
        {
            // Assigning an equal string leaves the layout untouched.
            if (m_InternalText != value)
            {
                m_Dirty = true;
                m_InternalText = value;
            }
        }
    }

    private List<GameObject> m_GlyphRenderers = new List<GameObject>();

    void Start () 
    {
        // Builds the character lookup table before the first rebuild, which depends on FindGlyph.
        m_GlyphData.Initialize();
        m_Dirty = true;
    }

    void LateUpdate () 
    {
        if (m_Dirty)
        {
            m_Dirty = false;
            UpdateRenderers();
        }
    }

    private void UpdateRenderers()
    {
        // Pool slots map one-to-one to characters, including tag and escape characters. A shorter
        // text leaves the extra slots idle.
        int numExtraRenderersNeeded = m_InternalText.Length - m_GlyphRenderers.Count;

        if (numExtraRenderersNeeded > 0)
        {
            for (int i = 0; i < numExtraRenderersNeeded; ++i)
            {
                m_GlyphRenderers.Add(CreateGlyphHolder(m_GlyphRenderers.Count));
            }
        }
    
        bool usingColorString = false;
        bool escapeChar = false;
        string colorString = "";

        Vector3 offset = Vector3.zero;
        stringWidth = 0;
        for (int i = 0; i < m_GlyphRenderers.Count; ++i)
        {
            MeshFilter mf = m_GlyphRenderers[i].GetComponent<MeshFilter>();
            MeshRenderer mr = m_GlyphRenderers[i].GetComponent<MeshRenderer>();
            // Setting mr.material.color below gives this renderer its own material copy. Here that
            // copy is destroyed and the shared material restored, so a colour from the previous
            // text doesn't linger.
            if (mr.sharedMaterial != m_Material)
                Destroy(mr.sharedMaterial);
            mr.sharedMaterial = m_Material;

            //Render normally out to existing text length, everything after that
            //we get rid of the mesh.
            if (i < m_InternalText.Length)
            {
                char currentChar = m_InternalText[i];
                // Cleared first, so tag, escape and missing characters draw nothing in this slot.
                mf.sharedMesh = null;

                // Characters between { and } are collected as a hex colour and are not drawn. The
                // colour then applies to every later glyph until the next tag, and {} goes back to
                // the material's own colour.
                if (usingColorString)
                {
                    if (currentChar == '}')
                    {
                        usingColorString = false;
                    }
                    else
                    {
                        colorString += currentChar.ToString();
                    }
                }
                else if (escapeChar)
                {
                    // After a backslash, n starts a new line and t advances four spaces; any other
                    // character is swallowed.
                    if (currentChar == 'n')
                    {
                        //new line
                        offset.y -= m_GlyphData.m_GlyphHeight;
                        offset.y -= m_NewLinePadding;
                        offset.x = 0;

                        mf.sharedMesh = null;
                        mf.transform.localPosition = Vector3.zero;

                        escapeChar = false;
                    }
                    else if (currentChar == 't')
                    {
                        //tab 
                        offset.x += m_GlyphData.m_SpaceWidth * 4;
                        stringWidth += m_GlyphData.m_SpaceWidth * 4;

                        escapeChar = false;
                    }

                    escapeChar = false;
                    continue;
                }
                else
                {
                    switch (currentChar)
                    {
                        case '{':
                            {
                                colorString = "";
                                usingColorString = true;
                            }
                            break;
                        case '\\':
                            {
                                escapeChar = true;
                            }
                            break;
                        case ' ':
                            {
                                // A space advances like a glyph of m_SpaceWidth, padding included.
                                // With a width of 0.3 and padding of 0.1, the next glyph starts
                                // 0.4 further right.
                                offset.x += m_GlyphData.m_SpaceWidth;
                                offset.x += m_GlyphPadding;
                                stringWidth += m_GlyphData.m_SpaceWidth;
                                stringWidth += m_GlyphPadding;
                                
                                mf.sharedMesh = null;
                                mf.transform.localPosition = Vector3.zero;
                            }
                            break;
                        // A literal tab moves the pen four spaces, with no padding added.
                        case '\t':
                            {
                                offset.x += m_GlyphData.m_SpaceWidth * 4;
                            }
                            break;
                        case '\n':
                            {
                                // Moves down one glyph height plus the line padding, and back to
                                // the left edge.
                                offset.y -= m_GlyphData.m_GlyphHeight;
                                offset.y -= m_NewLinePadding;
                                offset.x = 0;

                                mf.sharedMesh = null;
                                mf.transform.localPosition = Vector3.zero;
                            }
                            break;
                        default:
                            {
                                //Work with case sensitivity.
                                if (m_IgnoreCasing)
                                {
                                    // Folds to upper case, so lowercase text uses the same glyphs.
                                    currentChar = char.ToUpper(currentChar);
                                }

                                GlyphData data = m_GlyphData.FindGlyph(currentChar);
                                // A character with no glyph takes no space: the continue skips
                                // both the mesh and the advance.
                                if (data == null)
                                {
                                    //The glyph we don't define... don't render it.
                                    mf.sharedMesh = null;
                                    continue;
                                }

                                mf.sharedMesh = data.m_Mesh;
                                // Each glyph sits at the current pen position. Widths 0.5 and 0.4
                                // with padding 0.1 put A at x 0 and B at x 0.6, and stringWidth
                                // ends at 1.1.
                                mf.transform.localPosition = offset;
                                mf.transform.localRotation = Quaternion.Euler(0, m_GlyphData.m_GlyphRotation, 0);

                                if (colorString != "")
                                    mr.material.color = ColorX.HexToColor(colorString);

                                offset.x += data.Width;
                                offset.x += m_GlyphPadding;
                                stringWidth += data.Width;
                                stringWidth += m_GlyphPadding;
                            }
                            break;
                    }                    
                }
            }
            else
            {
                // Slots past the end of the text are hidden by clearing their mesh.
                mf.sharedMesh = null;
                mf.transform.localPosition = Vector3.zero;
            }
        }
    }

    void OnDestroy()
    {
        for (int i = 0; i < m_GlyphRenderers.Count; ++i)
        {
            if (m_GlyphRenderers[i] != null)
            {
                // Destroys each glyph renderer's own material instance when this component goes
                // away.
                DestroyImmediate(m_GlyphRenderers[i].GetComponent<MeshRenderer>().material);
            }
        }
    }

    private GameObject CreateGlyphHolder(int i)
    {
        GameObject g = new GameObject(string.Format("Glyph{0}", i));
        g.transform.parent = this.transform;
        g.layer = gameObject.layer;
        g.transform.localPosition = Vector3.zero;
        g.transform.localRotation = Quaternion.identity;
        g.transform.localScale = Vector3.one;
        // Each holder is marked static, given the parent's layer, and placed at an identity local
        // pose, so glyph offsets are relative to this object.
        g.isStatic = true;

        MeshRenderer mr = g.AddComponent<MeshRenderer>();
        mr.sharedMaterial = m_Material;
        
        g.AddComponent<MeshFilter>();

        return g;
    }
}
