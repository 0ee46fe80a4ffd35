// The host: plays the engine's part for the game. It builds the pitch, starts the host, then reads
// commands from standard input, one a line, and prints what a player would see after each.
using System;
using System.Globalization;
using Mirror;
using TMPro;
using UnityEngine;

Pitch.Build();
Console.WriteLine(Pitch.Status());
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim() != "")
        Console.WriteLine(Pitch.Run(line));
}

public static class Pitch
{
    static NetworkManagerFTC manager;

    // The game's scene, with the host started so that the ball is spawned.
    public static void Build()
    {
        // Build starts by emptying the static scene list and clearing the server flag, so calling
        // it again, as each test's constructor does, gives a fresh pitch rather than piling a
        // second set of objects onto the first.
        GameObject.sceneObjects.Clear();
        NetworkServer.active = false;

        // The MainCamera tag is what lets Camera.main, and so Status, find this camera.
        var camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, 16, -15);
        camera.AddComponent<Camera>();
        CameraFollow follow = camera.AddComponent<CameraFollow>();
        follow.offset = new Vector3(0, 15, -15);
        new GameObject("MatchManager").AddComponent<MatchManager>();
        new GameObject("TimeText").AddComponent<TextMeshProUGUI>().text = "<color=#FFF>00:00</color>";
        new GameObject("HomeScore").AddComponent<TextMeshProUGUI>().text = "0";
        new GameObject("AwayScore").AddComponent<TextMeshProUGUI>().text = "0";
        new GameObject("Clients");
        // Each of these ten objects gets a plain Collider, which is the argument the "enter"
        // command hands to the ball's OnTriggerEnter.
        foreach (string trigger in new[] { "GoalTriggerTop", "GoalTriggerBottom", "LineLeft", "LineRight", "LineTop1", "LineTop2", "LineTop3", "LineBottom1", "LineBottom2", "LineBottom3" })
            new GameObject(trigger) { tag = "FieldLines" }.AddComponent<Collider>();

        // Passing true keeps Player, its ActionController, Ball and ClientUser out of the scene
        // list, so Find and FindGameObjectWithTag only ever return the copies made from them.
        var player = new GameObject("Player", true) { tag = "Player" };
        player.AddComponent<PlayerControl>();
        player.AddComponent<NetworkIdentity>();
        player.AddComponent<SphereCollider>();
        // The parent is set before the position, so the world point (0, 0, 1) becomes a local
        // offset from the player at the origin, and every cloned player carries its
        // ActionController one unit ahead on z.
        new GameObject("ActionController", true).transform.parent = player.transform;
        player.transform.Find("ActionController").position = new Vector3(0, 0, 1);

        var ball = new GameObject("Ball", true) { tag = "Ball" };
        BallControl control = ball.AddComponent<BallControl>();
        // The two shaders are named so that Status can print which one the ball's renderer holds.
        control.ballNormal = new Shader { name = "BallNormal" };
        control.ballThrough = new Shader { name = "BallThrough" };
        ball.AddComponent<Rigidbody>().isKinematic = true;
        ball.AddComponent<MeshRenderer>().material = new Material { shader = control.ballNormal };
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<NetworkIdentity>();

        var user = new GameObject("ClientUser", true);
        user.AddComponent<ClientUser>();

        var network = new GameObject("NetworkManager");
        // The tests expect the spawned ball to start at this point, (0, 1, 0).
        network.transform.position = new Vector3(0, 1, 0);
        manager = network.AddComponent<NetworkManagerFTC>();
        manager.playerPrefab = user;
        manager.playerTeamPrefab = player;
        manager.ballPrefab = ball;

        // StartHost sets the server flag and calls OnStartServer on this manager. The ball lookup
        // must follow it, because before that only the prefab ball exists and it is not in the
        // scene, so the lookup would give null.
        manager.StartHost();
        follow.target = follow.originTarget = GameObject.FindGameObjectWithTag("Ball").transform;
    }

    public static string Run(string command)
    {
        // Empty entries are dropped, so doubled spaces between words do no harm; Run still needs
        // at least one word, because it reads words[0].
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject ball = GameObject.FindGameObjectWithTag("Ball");
        switch (words[0])
        {
            case "join":
                // Each join makes a new connection, so every call adds one more player.
                manager.OnServerAddPlayer(new NetworkConnection());
                break;
            case "move":
                GameObject.Find(words[1]).transform.position = new Vector3(Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "touch":
                // The collision goes through SendMessage, so every behaviour on the ball that has
                // a method named OnCollisionEnter receives the named object.
                ball.SendMessage("OnCollisionEnter", new Collision { gameObject = GameObject.Find(words[1]) });
                break;
            case "enter":
                ball.SendMessage("OnTriggerEnter", GameObject.Find(words[1]).GetComponent<Collider>());
                break;
            case "wait":
                // At 0.02 s a frame, "wait 0.04" runs two frames: 0.04 becomes 0.02, then about 0,
                // which the 0.001 margin stops despite float rounding. "wait 0.01" runs one frame
                // and "wait 0" runs none.
                for (float t = Number(words[1]); t > 0.001f; t -= Time.deltaTime)
                    MonoBehaviour.RunFrame();
                break;
            default:
                // An unknown word gets this message back instead of the status line.
                return "unknown command: " + command;
        }
        return Status();
    }

    public static string Status()
    {
        GameObject ball = GameObject.FindGameObjectWithTag("Ball");
        // With no controller this is null; the bool conversion in the line below then prints
        // "none".
        GameObject controller = ball.GetComponent<BallControl>().controller;
        return GameObject.Find("TimeText").GetComponent<TextMeshProUGUI>().text
            + " | home " + GameObject.Find("HomeScore").GetComponent<TextMeshProUGUI>().text
            + " away " + GameObject.Find("AwayScore").GetComponent<TextMeshProUGUI>().text
            + " | ball " + ball.transform.position
            + " | controller " + (controller ? controller.name : "none")
            + " | shader " + ball.GetComponent<MeshRenderer>().material.shader.name
            + " | camera " + Camera.main.GetComponent<CameraFollow>().target.gameObject.name;
    }

    /// <summary>
    /// The invariant culture makes "8.5" parse the same whatever the machine's locale; text that is
    /// not a number makes float.Parse throw.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
