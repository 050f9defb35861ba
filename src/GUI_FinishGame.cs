/*
 * Registers itself as the FinishGame GUI panel in Awake and looks up the scene's FinishLine in
 * Start.
 */
using UnityEngine;

public class GUI_FinishGame : MonoBehaviour
{
	private FinishLine m_FinishLine;

	void Awake()
	{
		GUIPanels.Register( this, "FinishGame" );
	}

	void Start()
	{
		if ( m_FinishLine == null )
		{
			m_FinishLine = FinishLine.FindObjectOfType<FinishLine>();
		}
	}
}
