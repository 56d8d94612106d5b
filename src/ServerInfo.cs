/// <summary>
/// 服务器信息
/// </summary>
public class ServerInfo
{
    public string serverId;
    public string name;
    public string ip;
    public int port;
    public string bgpIp;
    public int bgpPort;
    /// <summary>
    /// 0 allows automatic connect; 1 and 2 block login with a notice.
    /// </summary>
    public int state;
}
