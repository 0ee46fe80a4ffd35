/*
 * Drives the game through the same Pitch commands the host example reads, then checks either the
 * status line they return or scene objects and fields directly. xUnit makes a new GameTests for
 * each test, so the constructor's Pitch.Build gives every test an empty pitch with no players, no
 * score and the clock at 00:00. Frames last a fixed 0.02 s, so "wait 0.04" is two frames, and the
 * clock tests count on that to show the next second.
 */
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

// The scene is static, so the tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Kept so that tests can set min and sec and read extra on the match directly.
    /// </summary>
    readonly MatchManager match;

    public GameTests()
    {
        Pitch.Build();
        match = GameObject.Find("MatchManager").GetComponent<MatchManager>();
    }

    /// <summary>
    /// Only the spawned ball is in the scene, so this lookup never returns the prefab.
    /// </summary>
    static GameObject Ball => GameObject.Find("Ball");

    // Sets the clock and runs frames until the next second is shown.
    string ClockFrom(int min, int sec)
    {
        // Setting the clock just before a boundary lets one step show what happens there; for
        // example, 41:58 is expected to show 41:59 with one added minute.
        match.min = min;
        match.sec = sec;
        return Pitch.Run("wait 0.04");
    }

    static string CameraTarget => Camera.main.GetComponent<CameraFollow>().target.gameObject.name;

    [Fact]
    public void HostStartSpawnsTheBallAtTheManagerWithPhysicsOn()
    {
        // The comparison allows the stub's 1e-5 tolerance, so the ball only has to be at (0, 1, 0)
        // to within that.
        Assert.True(Ball.transform.position == GameObject.Find("NetworkManager").transform.position);
        Assert.False(Ball.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void JoiningClientsGetNumberedPlayersWithAuthority()
    {
        Pitch.Run("join");
        Pitch.Run("join");
        // One frame lets the new players' Start and Update run before their positions are checked.
        Pitch.Run("wait 0.02");
        foreach (string name in new[] { "Player1", "Player2" })
        {
            GameObject player = GameObject.Find(name);
            Assert.True(player.transform.position == new Vector3(0, 0, -2));
            Assert.Same(player, player.GetComponent<NetworkIdentity>().connectionToClient.player);
        }
        // The u => u filter uses Object's bool conversion, dropping every scene object that has no
        // ClientUser.
        ClientUser[] users = GameObject.sceneObjects.Select(o => o.GetComponent<ClientUser>()).Where(u => u).ToArray();
        Assert.Equal(2, users.Length);
        Assert.All(users, u => Assert.Equal("Clients", u.transform.parent.gameObject.name));
        Assert.All(users, u => Assert.Equal(SystemInfo.deviceUniqueIdentifier, u.uniqueID));
    }

    [Fact]
    public void OnlyAPlayerThatMayControlTheBallTakesIt()
    {
        Pitch.Run("join");
        Pitch.Run("join");
        // A touch by an object that is no player comes first; the check below still expects no
        // controller.
        Pitch.Run("touch HomeScore");
        GameObject.Find("Player2").GetComponent<PlayerControl>().canBallControl = false;
        Assert.EndsWith("controller none | shader BallNormal | camera Ball", Pitch.Run("touch Player2"));

        Pitch.Run("touch Player1");
        // Offsets are measured from the action point; after 0.1 s (five frames) the ball must have
        // closed to under a quarter of its earlier gap in both y and z.
        Vector3 action = GameObject.Find("Player1").transform.Find("ActionController").position;
        Vector3 before = Ball.transform.position - action;
        Assert.Contains("controller Player1", Pitch.Run("wait 0.1"));
        Vector3 after = Ball.transform.position - action;
        Assert.True(after.y < before.y / 4 && after.z < before.z / 4);
    }

    [Fact]
    public void TheClockCountsAndShowsStoppageUntilHalfTime()
    {
        Assert.StartsWith("<color=#FFF>00:01</color> |", Pitch.Run("wait 0.04"));
        Assert.StartsWith("<color=#FF7B7B>41:59 +1</color> |", ClockFrom(41, 58));
        // From 46:19 the next shown second is expected to be 45:00, and the line below expects the
        // count to continue from there.
        Assert.StartsWith("<color=#FFF>45:00</color> |", ClockFrom(46, 19));
        Assert.StartsWith("<color=#FFF>45:01</color> |", Pitch.Run("wait 0.04"));
    }

    [Fact]
    public void StoppageMinutesAreRoundedFromTheGatheredSeconds()
    {
        // Seven line crossings are expected to raise the shown stoppage from +1 to +2.
        for (int i = 0; i < 7; i++)
            Pitch.Run("enter LineLeft");
        Assert.StartsWith("<color=#FF7B7B>41:59 +2</color> |", ClockFrom(41, 58));
    }

    [Fact]
    public void TheClockStopsAtFullTime()
    {
        Assert.StartsWith("<color=#FF7B7B>86:59 +1</color> |", ClockFrom(86, 58));
        Assert.StartsWith("<color=#FFF>91:15</color> |", ClockFrom(91, 14));
        // A further full second of frames must leave the clock where it stopped.
        Assert.StartsWith("<color=#FFF>91:15</color> |", Pitch.Run("wait 1"));
    }

    [Fact]
    public void AGoalScoresStopsTheClockAndTheKickOffRestartsPlay()
    {
        Pitch.Run("join");
        Pitch.Run("touch Player1");
        Assert.StartsWith("<color=#FFF>00:00</color> | home 1 away 0 |", Pitch.Run("enter GoalTriggerTop"));
        Assert.Equal("Player1", CameraTarget);
        // A second goal during the stoppage must not change the score, and the clock must stay at
        // 00:00 for 8.9 s before play restarts with the ball at the origin and no controller.
        Assert.StartsWith("<color=#FFF>00:00</color> | home 1 away 0 |", Pitch.Run("enter GoalTriggerBottom"));
        Assert.StartsWith("<color=#FFF>00:00</color> |", Pitch.Run("wait 8.9"));
        Assert.Equal("<color=#FFF>00:02</color> | home 1 away 0 | ball (0.00, 0.00, 0.00) | controller none | shader BallNormal | camera Ball", Pitch.Run("wait 0.2"));

        Pitch.Run("touch Player1");
        Assert.Contains("| home 1 away 1 |", Pitch.Run("enter GoalTriggerBottom"));
    }

    [Fact]
    public void AGoalWithALooseBallTurnsTheCameraToTheLastController()
    {
        Pitch.Run("join");
        Pitch.Run("touch Player1");
        // Crossing a line frees the ball first, so the goal is scored with no controller, yet the
        // camera still turns to Player1.
        Pitch.Run("enter LineLeft");
        Assert.Contains("| home 1 away 0 |", Pitch.Run("enter GoalTriggerTop"));
        Assert.Equal("Player1", CameraTarget);
    }

    [Fact]
    public void AThrowInFreesTheBallWhereItCrossedAndAGoalKickFromItsEnd()
    {
        Pitch.Run("join");
        Pitch.Run("touch Player1");
        // The player carries the ball out to x = 30, and the wait lets the ball follow before its
        // position is recorded as the crossing point.
        Pitch.Run("move Player1 30 0 5");
        Pitch.Run("wait 0.2");
        Vector3 crossed = Ball.transform.position;
        Assert.Contains("controller none", Pitch.Run("enter LineRight"));
        Pitch.Run("move Player1 0 0 -2");
        Pitch.Run("wait 0.1");
        Assert.True(Ball.transform.position == crossed);
        // One throw-in is expected to set extra to 15.
        Assert.Equal(15, match.extra);

        Assert.Contains("ball (-11.00, 1.00, 49.00) | controller none", Pitch.Run("enter LineTop3"));
        Assert.Contains("ball (11.00, 1.00, -49.00) | controller none", Pitch.Run("enter LineBottom1"));
    }

    [Fact]
    public void ThePlayerBetweenTheCameraAndTheBallTurnsItSeeThrough()
    {
        Pitch.Run("join");
        Assert.Contains("shader BallNormal", Pitch.Run("wait 0.02"));
        // With the ball at (0, 1, 0) and the camera at its offset (0, 15, -15) above it, at (0,
        // 16, -15), the point (0, 8.5, -7.5) is exactly halfway between them.
        Pitch.Run("move Player1 0 8.5 -7.5");
        Assert.Contains("shader BallThrough", Pitch.Run("wait 0.02"));
        Pitch.Run("move Player1 5 0 -2");
        Assert.Contains("shader BallNormal", Pitch.Run("wait 0.02"));
    }
}
