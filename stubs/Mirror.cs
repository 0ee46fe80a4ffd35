// Stand-in for Mirror networking, host mode in one process: the server and its clients share one
// scene, so a ClientRpc's body runs where it is called and a SyncVar is a plain field.
using System;
using UnityEngine;

namespace Mirror
{
    public class SyncVarAttribute : Attribute { }
    public class ServerCallbackAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { }

    public class NetworkBehaviour : MonoBehaviour { }

    public class NetworkConnection
    {
        public GameObject player;
    }

    public class NetworkIdentity : Component
    {
        public NetworkConnection connectionToClient;

        public void AssignClientAuthority(NetworkConnection conn)
        {
            connectionToClient = conn;
        }
    }

    public static class NetworkServer
    {
        public static bool active;

        // The host's scene is the clients' scene too, so an instantiated object is already there.
        public static void Spawn(GameObject obj) { }

        public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            Spawn(player);
            conn.player = player;
        }

        public static void ReplacePlayerForConnection(NetworkConnection conn, GameObject player)
        {
            conn.player = player;
        }
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;

        public void StartHost()
        {
            NetworkServer.active = true;
            OnStartServer();
        }

        public virtual void OnStartServer() { }

        public virtual void OnServerAddPlayer(NetworkConnection conn)
        {
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab, playerPrefab.transform.position, Quaternion.identity));
        }
    }
}
