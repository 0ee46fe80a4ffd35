/*
 * Networked ball that sticks to the player who touches it and reports goals and out-of-play events
 * to the MatchManager object. On the server, contact with an eligible player sets the synced
 * control fields, and Update then pulls the ball toward that player each frame. Entering named
 * field triggers calls Score, RpcThrowIn or RpcGoalKick. Each frame a ray from the main camera
 * decides which of two shaders the ball uses.
 */
using JsonFx.Json;
using Mirror;
using TMPro;
using UnityEngine;

public class BallControl : NetworkBehaviour
{
    [SyncVar]
    public bool isControlled;
    [SyncVar]
    public GameObject controller;
    [SyncVar]
    public GameObject lastController;
    public Shader ballNormal, ballThrough;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player" && collision.gameObject.GetComponent<PlayerControl>().canBallControl)
        {
            BallChangeControl(collision.gameObject);
        }
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.gameObject.name == "GoalTriggerTop" && GameObject.Find("MatchManager").GetComponent<MatchManager>().isPlaying) {
            GameObject.Find("MatchManager").GetComponent<MatchManager>().Score("home");
        }
        if (collision.gameObject.name == "GoalTriggerBottom" && GameObject.Find("MatchManager").GetComponent<MatchManager>().isPlaying) {
            GameObject.Find("MatchManager").GetComponent<MatchManager>().Score("away");
        }
        if (collision.gameObject.name == "LineRight" || collision.gameObject.name == "LineLeft")
        {
            // Substring(4) drops the leading "Line", so "LineLeft" logs "Throw In Left".
            Debug.Log("Throw In " + collision.gameObject.name.Substring(4));
            GameObject.Find("MatchManager").GetComponent<MatchManager>().RpcThrowIn(transform.position);
        }
        if (collision.gameObject.name == "LineTop1" || collision.gameObject.name == "LineTop2" || collision.gameObject.name == "LineTop3")
        {
            Debug.Log("Goal Kick from Top.");
            GameObject.Find("MatchManager").GetComponent<MatchManager>().RpcGoalKick(new Vector3(-11, 1, 49), "Top");
        }
        if (collision.gameObject.name == "LineBottom1" || collision.gameObject.name == "LineBottom2" || collision.gameObject.name == "LineBottom3")
        {
            Debug.Log("Goal Kick from Bottom.");
            GameObject.Find("MatchManager").GetComponent<MatchManager>().RpcGoalKick(new Vector3(11, 1, -49), "Bottom");
        }
    }

    void Update()
    {
        if (isControlled == true)
        {
            // Lerp at 0.3 covers 30% of the remaining gap per frame, so a ball 10 units from the
            // ActionController point is 7 away after one frame and 4.9 after two.
            Vector3 actionPos = controller.transform.Find("ActionController").transform.position;
            transform.position = Vector3.Lerp(transform.position, actionPos, 0.3f);
        }

        RaycastHit hit;
        Vector3 fwd = this.gameObject.transform.position - Camera.main.transform.position;

        if (Physics.Raycast(Camera.main.transform.position, fwd, out hit, 1000))
        {
            // The first thing the ray hits is something other than the ball or field lines, so the
            // ball is hidden and gets the see-through shader; if nothing is hit, the shader stays
            // as it was.
            if (hit.collider.tag != "Ball" && hit.collider.tag != "FieldLines")
            {
                GetComponent<MeshRenderer>().material.shader = ballThrough;
            }
            else
            {
                GetComponent<MeshRenderer>().material.shader = ballNormal;
            }
        }
    }

    [ServerCallback]
    void BallChangeControl(GameObject Player)
    {
        // Only the server assigns these SyncVars; Mirror then sends the new values to clients.
        if (!NetworkServer.active) { return; }
        controller = Player.gameObject;
        lastController = Player.gameObject;
        isControlled = true;
    }
}
