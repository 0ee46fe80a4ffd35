/*
 * Runs a networked match clock, the score and the restarts for a ball game. On the server, Update
 * advances the clock through AddSecond, which sets stoppage time just before 42 and 87 minutes and
 * ends each half with a kick-off. The new time is sent to clients by RPC and drawn on a
 * TextMeshPro label. Score raises a tally and starts a goal celebration: clients update the score
 * label and aim the camera at the player with the ball, and FixedUpdate eases the camera into a
 * set view. After nine seconds RpcKickOff recentres the ball and resumes play, while throw-ins and
 * goals each add 15 seconds to extra.
 */
using UnityEngine;
using TMPro;
using Mirror;

public class MatchManager : NetworkBehaviour
{
	public GameObject GUI;
    [SyncVar]public int min;
    [SyncVar]public int sec;
    /// <summary>
    /// Stoppage seconds gathered from throw-ins and goals. They become officialExtra minutes at
    /// 41:59 and 86:59 and are cleared when a half ends.
    /// </summary>
    [SyncVar]public int extra;
    [SyncVar]public int officialExtra;
    [SyncVar]public int matchspeed = 1;
    [SyncVar]public int scorehome;
    [SyncVar]public int scoreaway;
    [SyncVar]public bool isPlaying = true;
    /// <summary>
    /// True from a goal until RpcKickOff. It drives the celebration countdown and the camera move
    /// in FixedUpdate.
    /// </summary>
    [SyncVar]public bool goalCinematic;
    [SyncVar]public bool isExtraTime;
    [SyncVar]public string matchEvent = "";
    /// <summary>
    /// Countdown between clock ticks. Once it reaches zero Update ticks and resets it to 0.001, so
    /// a tick fires on every other frame: at 60 frames a second the match clock runs about 30
    /// seconds per real second.
    /// </summary>
    public float scoreboardTimer = 0.001f;
    /// <summary>
    /// Seconds of goal celebration before the restart; it is set back to 9 after each kick-off it
    /// triggers.
    /// </summary>
    public float celebrationTimer = 9f;

    #region Server Funcions
    void Update()
    {
        if(isPlaying)
        {
            if(scoreboardTimer <= 0)
            {
                ScoreboardTimer();
                // Returning skips the celebration check for this frame only.
                return;
            }

            scoreboardTimer -= Time.deltaTime;
        }
        
        if(goalCinematic)
        {
            if(celebrationTimer <= 0)
            {
                CelebrationTimer();
                celebrationTimer = 9f;
                return;
            }

            celebrationTimer -= Time.deltaTime;
        }  
    }

    void FixedUpdate()
    {
        // Runs only during the goal cinematic, and easing stops once the offset exactly equals the
        // target view.
        if(goalCinematic && Camera.main.GetComponent<CameraFollow>().offset != new Vector3(7.4f, 10.7f, -19f))
        {
            // Moves 1% of the remaining distance each physics step, so the camera glides into
            // place instead of jumping.
            Camera.main.GetComponent<CameraFollow>().offset = Vector3.Lerp(Camera.main.GetComponent<CameraFollow>().offset, new Vector3(7.4f, 10.7f, -19f), 0.01f);
            Vector3 newAngle = Camera.main.transform.eulerAngles;
            newAngle = new Vector3(
                Mathf.LerpAngle(newAngle.x, 25.7f, Time.deltaTime),
                Mathf.LerpAngle(newAngle.y, 339.8f, Time.deltaTime),
                Mathf.LerpAngle(newAngle.z, 0, Time.deltaTime)
            );
            Camera.main.transform.eulerAngles = newAngle;
        }
    }

    [ServerCallback] 
    void ScoreboardTimer()
    {
        if(!NetworkServer.active)
            return;

        AddSecond();
        scoreboardTimer = 0.001f;
        // Sends the new values so that clients overwrite their clock and redraw the label.
        RpcChangeScoreboardTime(sec, min);
    }

    [ServerCallback] 
    void CelebrationTimer()
    {
        if(!NetworkServer.active)
            return;

        RpcKickOff();
    }
    #endregion

    #region Client Funcions

    [ClientRpc]
    void RpcChangeScoreboardTime(int servSec, int servMin)
    {
        this.sec = servSec;
        this.min = servMin;

        // Two-digit format, so 5 seconds shows as 05.
        string sec = this.sec.ToString("00");
        string min = this.min.ToString("00");

        // In stoppage time the label uses another colour and appends the announced minutes, e.g.
        // 45:12 +2.
        if (!isExtraTime)
            GameObject.Find("TimeText").GetComponent<TextMeshProUGUI>().text = "<color=#FFF>" + min + ":" + sec + "</color>";
        else 
            GameObject.Find("TimeText").GetComponent<TextMeshProUGUI>().text = "<color=#FF7B7B>" + min + ":" + sec + " +" + officialExtra + "</color>";  
    }
    #endregion

    #region Match Management
    void AddSecond()
    {
        sec = sec + 1;

        // Rolls 59 seconds over into the next minute.
        if (sec == 60)
        {
            sec = 0;
            min = min + 1;
        }

        // At 41:59 and 86:59, stoppage minutes are fixed from the seconds
        // accumulated in extra, rounded to the nearest minute, so 105 seconds gives 2 minutes. No
        // accumulated time still gives 1 minute.
        if (min == 41 && sec == 59)
        {
            isExtraTime = true;

            // An extra of 20 seconds rounds to 0, so no minutes are added; only an empty pool
            // forces 1.
            if (extra != 0)
                officialExtra = (int)Mathf.Round(extra / 60f);
            else
                officialExtra = 1;
        }

        if (min == 86 && sec == 59)
        {
            isExtraTime = true;

            if (extra != 0)
                officialExtra = (int)Mathf.Round(extra / 60f);
            else
                officialExtra = 1;
        }

        // The first half ends at 45 plus the added minutes and 20 seconds, e.g. 47:20 with two
        // added. The clock then resets to 45:00 and play restarts from the centre.
        if (min == 45 + officialExtra && sec == 20 && isExtraTime)
        {
            isPlaying = false;
            extra = 0;
            officialExtra = 0;
            min = 45;
            sec = 0;
            isExtraTime = false;
            RpcKickOff();
        }

        // The second half ends at 90 plus the added minutes and 15 seconds, and here the clock is
        // not reset.
        if (min == 90 + officialExtra && sec == 15 && isExtraTime)
        {
            extra = 0;
            officialExtra = 0;
            isPlaying = false;
            isExtraTime = false;
            RpcKickOff();
            isPlaying = false;
        }
    }

    /// <summary>
    /// On each client this clears control of the ball, stops it, puts it at the world origin,
    /// resets the camera and resumes play.
    /// </summary>
    [ClientRpc]
    void RpcKickOff()
    {
        goalCinematic = false;

        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller = null;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().isControlled = false;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().velocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").transform.position = Vector3.zero;
        Camera.main.GetComponent<CameraFollow>().ResetPos();

        isPlaying = true;
    }

    [ClientRpc]
    public void RpcThrowIn(Vector3 pos)
    {
        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller = null;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().isControlled = false;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().velocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").transform.position = pos;
        extra = extra + 15;
    }

    [ClientRpc]
    public void RpcGoalKick(Vector3 pos, string side)
    {
        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller = null;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().isControlled = false;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().velocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        GameObject.FindGameObjectWithTag("Ball").transform.position = pos;
    }

    [ClientRpc]
    void RpcChangeScore(string ScoreText, int Score)
    {
        GameObject.Find(ScoreText).GetComponent<TextMeshProUGUI>().text = Score.ToString();

        goalCinematic = true;
        // With no current controller, the camera follows the last player who controlled the ball.
        if (!GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller)
            Camera.main.GetComponent<CameraFollow>().target = GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().lastController.transform;
        else
            Camera.main.GetComponent<CameraFollow>().target = GameObject.FindGameObjectWithTag("Ball").GetComponent<BallControl>().controller.transform;
        extra = extra + 15;
    }

    [ServerCallback]
    public void Score(string Team)
    {
        if(!NetworkServer.active)
            return;

        if (Team == "home")
        {
            isPlaying = false;
            scorehome = scorehome + 1;

            RpcChangeScore("HomeScore", scorehome);
        }

        if (Team == "away")
        {
            isPlaying = false;
            scoreaway = scoreaway + 1;

            RpcChangeScore("AwayScore", scoreaway);
        }
    }
    #endregion
}
