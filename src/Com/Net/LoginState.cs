namespace Com.Net
{
    /// <summary>
    /// World.AccountLoginState values NetSocket checks on a retry: Idle is AccountLoginState.NONE;
    /// ChangeServer (a value no login step uses) makes the retry take the server picked in LoginView.
    /// </summary>
    public class LoginState
    {
        public const int Idle = 0;
        public const int ChangeServer = -1;
    }
}
