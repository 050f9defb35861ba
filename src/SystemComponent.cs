using UnityEngine;

/// <summary>
/// This class gives us a method of making singletons in Unity, as well as disabling lifetime methods called if the system object hasn't been instantiated
/// </summary>
public class SystemComponent : MonoBehaviour
{
    // we can't have two singletons of the same type
    private static GameObject s_SystemObject;

    /// <summary>
    /// Gets the system object which will hold all of our singletons
    /// </summary>
    protected static GameObject SystemObject
    {
        get
        {
            // make sure system object exists
            if( s_SystemObject == null )
            {
                s_SystemObject = new GameObject( );
                s_SystemObject.name = "_SYSTEM_";
            }

            return s_SystemObject;
        }
    }
}
