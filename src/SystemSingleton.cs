using UnityEngine;

/// <summary>
/// This class efficiently implements the singleton pattern
/// </summary>
public class SystemSingleton<SingletonT> : SystemComponent where SingletonT : Component
{

    /// <summary>
    /// Static singleton instance that we shall return
    /// </summary>
    private static SingletonT s_Instance = null;

    /// <summary>
    /// Get this singleton's instance
    /// </summary>
    protected static SingletonT Instance
    {
        get
        {
            if( s_Instance == null )
                s_Instance = SystemObject.AddComponent<SingletonT>( );

            return s_Instance;
        }
    }
}
