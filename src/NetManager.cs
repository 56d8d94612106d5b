using System.Collections.Generic;
using Com.Net;

/// <summary>
/// Routes received messages to the handlers registered by cmd (TCP and UDP apart) and keeps the
/// socket's last status. NetSocket hands TCP data over inside Update and queued UDP data inside
/// UpdateUDP, both called from HandleSocket on the main thread; the status may come from the
/// connect callback thread, so it is only stored.
/// </summary>
public class NetManager : Singleton<NetManager>
{
    private readonly Dictionary<int, NetDataCallback> cmds = new Dictionary<int, NetDataCallback>();
    private readonly Dictionary<int, NetDataCallback> cmdsUDP = new Dictionary<int, NetDataCallback>();
    private volatile NetStatus _status = NetStatus.None;

    public NetStatus status { get { return _status; } }

    public void AddCmd(int cmd, NetDataCallback callback)
    {
        Add(cmds, cmd, callback);
    }

    public void AddCmdUDP(int cmd, NetDataCallback callback)
    {
        Add(cmdsUDP, cmd, callback);
    }

    private static void Add(Dictionary<int, NetDataCallback> dic, int cmd, NetDataCallback callback)
    {
        NetDataCallback old;
        dic.TryGetValue(cmd, out old);
        dic[cmd] = old + callback;
    }

    public void ReceiveNetData(INetData data)
    {
        Dispatch(cmds, data);
    }

    public void ReceiveNetDataUDP(INetData data)
    {
        Dispatch(cmdsUDP, data);
    }

    /// <summary>Handlers run in registration order until one marks the message handled.</summary>
    private void Dispatch(Dictionary<int, NetDataCallback> dic, INetData data)
    {
        NetDataCallback callback;
        if (!dic.TryGetValue(data.cmd, out callback) || callback == null)
        {
            OutLog.Info(this, "NetManager: no handler for cmd " + data.cmd);
            return;
        }
        foreach (NetDataCallback d in callback.GetInvocationList())
        {
            if (data.isHandled) break;
            d(data);
        }
    }

    public void ReceiveNetStatus(NetStatus netStatus)
    {
        _status = netStatus;
    }

    /// <summary>Each frame: reads TCP (retries the link when down), then the queued UDP messages.</summary>
    public void HandleSocket()
    {
        if (World.socket == null) return;
        World.socket.Update();
        World.socket.UpdateUDP();
    }

    /// <summary>Every 2 s: the heartbeat while logged in to the game server, and a UDP echo for the ping.</summary>
    public void SendHeartbeat()
    {
        if (World.socket == null || !World.socket.IsConnected()) return;
        if (World.AccountLoginState == AccountLoginState.CONNECTED) LoginModel.Instance.SendHeartbeat();
        MsgEcho.Send_MsgEcho_UDP();
    }
}
