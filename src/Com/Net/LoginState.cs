namespace Com.Net
{
    /// <summary>
    /// World.AccountLoginState values NetSocket checks on a retry: Idle is AccountLoginState.NONE;
    /// ChangeServer is the state of a lost game-server link (AccountLoginState.CONNECTED): the retry
    /// then goes back to the server picked in LoginView, idle, so the login runs again in two steps.
    /// </summary>
    public class LoginState
    {
        public const int Idle = AccountLoginState.NONE;
        public const int ChangeServer = AccountLoginState.CONNECTED;
    }
}
