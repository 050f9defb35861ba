/*
 * Writes a Unity console line for each legacy networking callback this component receives, naming
 * the callback and appending any connection, error, player or message info it was given. Every
 * handler returns first when the component is disabled, so unticking the component silences all of
 * its logging.
 */
using UnityEngine;

using NetworkingShim;

public class NetworkMessages : MonoBehaviour {
    // Update is called once per frame
    void Update () {
    }

    void OnConnectedToServer() {
        if (!enabled) {
            return;
        }
        Debug.Log("OnConnectedToServer()");
    }

    /// <summary>
    /// The disconnection info is added to the message through its string form, which gives how the
    /// link ended.
    /// </summary>
    void OnDisconnectedFromServer(NetworkDisconnection info) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnDisconnectedFromServer() => " + info);
    }

    void OnFailedToConnect(NetworkConnectionError error) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnFailedToConnect() => " + error);
    }

    void OnNetworkInstantiate(NetworkMessageInfo info) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnNetworkInstantiate() => " + info);
    }

    void OnPlayerConnected(NetworkPlayer player) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnPlayerConnected() => " + player);
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnPlayerDisconnected() => " + player);
    }

    /// <summary>
    /// The stream is neither read nor written here, so this component adds no data to the
    /// synchronisation; it only records that the callback ran.
    /// </summary>
    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
        if (!enabled) {
            return;
        }
        Debug.Log("OnSerializeNetworkView()");
    }

    void OnServerInitialized() {
        if (!enabled) {
            return;
        }
        Debug.Log("OnServerInitialized()");
    }
}
