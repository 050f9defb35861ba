/*
 * Each frame, copies the name and color of the PlayerController found for this object into the
 * TextField3D on the same object.
 */
using UnityEngine;

public class HUDPlayerName : MonoBehaviour
{
	TextField3D text3d;

	void Awake()
	{
		text3d = GetComponent<TextField3D>();
	}

	void Start()
	{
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

		text3d.m_Material.color = pc.m_PlayerColor;
		text3d.Text = pc.m_PlayerName;
	}

	void LateUpdate()
	{
	}
}
