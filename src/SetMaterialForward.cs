using UnityEngine;

/// <summary>
/// Sets a forward property on any material at runtime
/// </summary>
public class SetMaterialForward : MonoBehaviour
{
    // which 'forward' property do we try to set?
    public string PropertyName = "_Color";

    /// <summary>
    /// Make sure we know our forward property
    /// </summary>
    void Start()
    {
        // can we find a player component on our self?
        PlayerController player = PlayerController.Fetch( gameObject );

        // set the color
        if( player != null )
        {
            SetColor( player.m_PlayerColor );
        }
    }

    /// <summary>
    /// Set the color of our material
    /// </summary>
    /// <param name="c"></param>
    public void SetColor( Color c )
    {
        if( GetComponent<Renderer>( ) != null && GetComponent<Renderer>( ).material != null )
        {
            GetComponent<Renderer>( ).material.SetColor( PropertyName, c ); // we're done assigning the property
        }
    }
}
