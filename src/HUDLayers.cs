/*
 * Shows one HUD layer at a time and renders the HUD camera only on demand. The camera is kept
 * disabled and rendered manually once in Start, then in LateUpdate whenever Dirty or a matching
 * layer change has set m_Dirty.
 */
using UnityEngine;

public class HUDLayers : MonoBehaviour
{
	public GameObject[] m_HUDLayers;
	public string m_DefaultEnable;
	public Camera m_HudCamera;

	private bool m_Dirty = true;

	public void Dirty()
	{
		m_Dirty = true;
	}

	void Start()
	{
		m_HudCamera.Render();
		m_HudCamera.enabled = false;

		EnableLayer( m_DefaultEnable );
	}

	void LateUpdate()
	{
		if ( m_Dirty )
		{
			m_HudCamera.Render();
			m_HudCamera.enabled = false;

			m_Dirty = false;
		}
	}

	/// <summary>
	/// Activates every layer with this name and deactivates all the others. If no name matches,
	/// every layer ends up inactive and the method returns false.
	/// </summary>
	public bool EnableLayer( string name )
	{
		bool found = false;

		for ( int i = 0; i < m_HUDLayers.Length; i++ )
		{
			if ( m_HUDLayers[i] == null )
			{
				continue;
			}

			if ( m_HUDLayers[i].name == name )
			{
				m_HUDLayers[i].SetActive( true );
				found = true;

				m_Dirty = true;
			}
			else
			{
				m_HUDLayers[i].SetActive( false );
			}
		}

		return ( found );
	}

	public bool DisableLayer( string name )
	{
		bool found = false;

		for ( int i = 0; i < m_HUDLayers.Length; i++ )
		{
			if ( m_HUDLayers[i] == null )
			{
				continue;
			}

			if ( m_HUDLayers[i].name == name )
			{
				m_HUDLayers[i].SetActive( false );
				found = true;

				m_Dirty = true;
			}
		}

		return ( found );
	}
}
