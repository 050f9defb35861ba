using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// This component handles server-side spawning, limited to one object per spawn delay
/// </summary>
public class SpawnPoint : MonoBehaviour
{
    /// <summary>
    /// Delay between spawns
    /// </summary>
    public float m_SpawnDelay = 3.0f;

    /// <summary>
    /// Which player does this spawn point belong to?
    /// Use -1 to not specify a player index
    /// </summary>
    public int m_PlayerIndex = -1;

    // our spawn entity holder
    private Transform m_EntityRoot;

    // our process coroutine
    private IEnumerator m_SpawnProcess;

    // queue of entities to be spawned
    private Queue<SpawnEntry> m_SpawnQueue = new Queue<SpawnEntry>( );

    /// <summary>
    /// Called when game component is enabled
    /// </summary>
    void OnEnable( )
    {
        // as our parent entites for Networked Instantiations
        GameObject found = GameObject.FindGameObjectWithTag( "DynamicEntities" );

        if( found != null )
        {
            m_EntityRoot = found.transform;
        }

        // start async coroutine to process spawns
        m_SpawnProcess = COSpawnProcess( );
        StartCoroutine( m_SpawnProcess );
    }

    /// <summary>
    /// Called when game component is disabled,
    /// kill losed running async processes
    /// </summary>
    void OnDisable( )
    {
        StopCoroutine( m_SpawnProcess ); // we don't want to leave around dangling processes
    }

    /// <summary>
    /// Async main loop, waits for a spawn to be queued
    /// </summary>
    /// <returns></returns>
    IEnumerator COSpawnProcess( )
    {
        while( true )
        {
            // we want to process spawns once a frame
            if( m_SpawnQueue.Count == 0 )
            {
                yield return new WaitForEndOfFrame( );
            }
            else if( m_SpawnQueue.Count > 0 )
            {
                Spawn( m_SpawnQueue.Dequeue( ) );
                yield return new WaitForSeconds( m_SpawnDelay ); // wait a few seconds
            }
        }
    }

    public void QueueSpawn( GameObject prefab, SpawnCallback callback, object userData )
    {
        m_SpawnQueue.Enqueue( new SpawnEntry( )
        {
            m_Prefab = prefab,
            m_Callback = callback,
            m_UserData = userData,
        } );
    }

    /// <summary>
    /// Instantiate a prefab at our location
    /// </summary>
    /// <param name="prefab"></param>
    void Spawn( SpawnEntry entry )
    {
        // need to setup the player's initial state over the
        // network, with info that won't be marked dirty as the
        // player is set up

        GameObject instance = GameObject.Instantiate( entry.m_Prefab );
        instance.transform.parent = m_EntityRoot;
        instance.transform.position = this.transform.position;
        instance.transform.rotation = this.transform.rotation;

        // write any initial data here
        if( entry.m_Callback != null )
        {
            entry.m_Callback( instance, entry.m_UserData );
        }
    }

    private class SpawnEntry
    {
        public GameObject m_Prefab;
        public SpawnCallback m_Callback;
        public object m_UserData;
    }

    public delegate void SpawnCallback( GameObject o, object userdata );
}
