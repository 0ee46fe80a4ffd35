using Mirror;

public class PlayerControl : NetworkBehaviour
{
    // A player may take the ball unless this is switched off.
    public bool canBallControl = true;
}
