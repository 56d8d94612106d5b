/// <summary>
/// Login step kept in World.AccountLoginState: SERVERLIST (= NONE) while the account server is
/// the link, CONNECTING once it named the game server (MsgConnectEx), CONNECTED after the game
/// connect was sent.
/// </summary>
public class AccountLoginState
{
    public const int NONE = 0;
    public const int SERVERLIST = 0;
    public const int CONNECTING = 1;
    public const int CONNECTED = 2;
}
