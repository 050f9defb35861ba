/*
 * Shows the coin count of the PlayerController found for this object. The text and color are
 * rewritten only when the count changes.
 */
using UnityEngine;

public class HUDScoreUpdate : MonoBehaviour
{
	public TextMeshDropshadow text3d;
	private int coins;

	void Awake()
	{
	}

	void Start()
	{
		// -1 differs from any non-negative count, which forces the first update.
		coins = -1;
	}

	void Update()
	{
		if ( text3d == null )
		{
			return;
		}

		PlayerController pc = PlayerController.Fetch( gameObject );

		if ( pc == null )
		{
			return;
		}

		if ( coins != pc.m_Coins )
		{
			coins = pc.m_Coins;

			text3d.text = "Coins: " + pc.m_Coins.ToString();
			text3d.color = pc.m_PlayerColor;
		}
	}

	void LateUpdate()
	{
	}
}
