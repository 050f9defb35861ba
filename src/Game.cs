/*
 * Sets up a networked match from a JSON config. InitGame finds the listed player whose IP and port
 * match this machine, then passes that index to PlayerManager with a callback that colours and
 * places each created player. StartGame then sets the shared clock origin and spawns. Awake must
 * run before InitGame so that the manager is cached.
 */
using UnityEngine;
using SimpleJSON;

using NetworkingShim;

public class Game : MonoBehaviour {

	public Color[]		m_Colors;
	public Transform[]	m_SpawnLocations;

	static double		m_NetStartTime;

	/// <summary>
	/// Before StartGame runs the origin is zero, so this equals raw Network.time.
	/// </summary>
	public static double time { get { return Network.time - m_NetStartTime; } } // network synced time

	PlayerManager	m_PlayerManager;

	// using awake because it occurs immediately after instantiation
	// and occurs before Start(). doing all setup here allows us to 
	// lock-step dependencies within Game.InitGame()
	void Awake()
    {
		if (m_PlayerManager == null) {
			m_PlayerManager = GetComponent<PlayerManager>();
		}
	}

	public bool InitGame(JSONNode configJson)
    {
		int numPlayers = configJson["playerCount"].AsInt;

		int playerIndex = -1;
		var players = configJson["players"].AsArray;
		for (int i = 0; i < players.Count; ++i) {
			var player = players[i]["networkPlayer"];
			if (player["ip"].Value == Network.player.ipAddress && player["port"].AsInt == Network.player.port) {
				playerIndex = i;
				break;	
			}
		}

		if (playerIndex == -1) {
			return false;
		}

		m_PlayerManager.Init( playerIndex, numPlayers, OnPlayerCreate );

		return true;
	}

	public void StartGame()
    {
		m_NetStartTime = Network.time;
		m_PlayerManager.SpawnPlayer();
	}

	void OnPlayerCreate(int index, GameObject player)
    {
		// A player whose index has no colour or no spawn point is left as it is; with four colours
		// and two spawns, index 2 returns here.
		if (index < 0 || index >= m_Colors.Length || index >= m_SpawnLocations.Length) {
			return;
		}
        player.GetComponent<Renderer>().material.color = m_Colors[ index ];
		player.transform.position = m_SpawnLocations[ index ].position;
		player.transform.rotation = m_SpawnLocations[ index ].rotation;
	}
}
