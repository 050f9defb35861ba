/*
 * Keeps a text mesh and its shadow copy in step. Setting text writes both, with the colour tag
 * digits zeroed in the shadow. Either setter tells the nearest HUDLayers ancestor, found in Start,
 * but only when the value really changes.
 */
using UnityEngine;

public class TextMeshDropshadow : MonoBehaviour
{
	public TextMesh m_Text = null;
	public TextMesh m_DropShadow = null;
	
	HUDLayers hud;
	
	public string text
	{
		get { return m_Text.text; }
		set
		{
			if ( m_Text.text != value )
			{
				m_Text.text = value;
				m_DropShadow.text = CleanseColorTags( value );
				
				if ( hud != null )
				{
					hud.Dirty();
				}
			}
		}
	}
	
	public Color color
	{
		get { return m_Text.color; }
		set
		{
			if ( value != m_Text.color )
			{
				m_Text.color = value;
				
				if ( hud != null )
				{
					hud.Dirty();
				}
			}
		}
	}
	
	string CleanseColorTags( string str )
	{
		char[] chars = str.ToCharArray();
		
		for ( int i = 0; i < chars.Length; ++i )
		{
			// Six characters must follow the '#': "#FF0000Hi" becomes "#000000Hi", while a '#' too
			// near the end is left alone.
			if ( chars[i] == '#' && i + 6 < chars.Length )
			{
				chars[i+1] = '0';
				chars[i+2] = '0';
				chars[i+3] = '0';
				chars[i+4] = '0';
				chars[i+5] = '0';
				chars[i+6] = '0';
			}
		}
		
		return new string( chars );
	}

	void Awake ()
	{
	}
	
	void Start()
	{
		for ( Transform w = transform; w != null; w = w.parent )
		{
			hud = w.GetComponent<HUDLayers>();
			if ( hud != null ) break;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	void LateUpdate()
	{
	}
}
