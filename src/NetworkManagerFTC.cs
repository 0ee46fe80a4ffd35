/*
 * Extends the Mirror network manager so the server spawns one physics ball at the manager's
 * position. Each joining client gets a team object in place of the default player, under that
 * client's authority.
 */
using UnityEngine;
using Mirror;

public class NetworkManagerFTC : NetworkManager
{
    public GameObject playerTeamPrefab;
    public GameObject ballPrefab;
    public int playerNumb;

    public override void OnStartServer()
    {
        base.OnStartServer();

        GameObject ball = Instantiate(ballPrefab, transform.position, Quaternion.identity);
        NetworkServer.Spawn(ball);
        // The ball is made non-kinematic after spawning so that physics moves it.
        ball.GetComponent<Rigidbody>().isKinematic = false;
    }

    public override void OnServerAddPlayer(NetworkConnection conn)
    {
        base.OnServerAddPlayer(conn);

        GameObject player = Instantiate(playerTeamPrefab, new Vector3(transform.position.x, 0, transform.position.z-2), Quaternion.identity);
        NetworkServer.ReplacePlayerForConnection(conn, player);
        player.GetComponent<NetworkIdentity>().AssignClientAuthority(conn);
        // Counts joins for naming, so the first is Player1 and the second Player2.
        playerNumb += 1;
        player.name = "Player" + playerNumb;
    }

    public string PlayerName = "Anonymous";
}
