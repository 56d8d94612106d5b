/// <summary>
/// Network event name keys for EventDispatcher. NetLinkOk and NetLinkFail carry a bool (is it a
/// reconnect) and are raised from the socket's connect thread.
/// </summary>
public class NetEvent
{
    public static string NetLinkOk = "NetEvent.NetLinkOk";
    public static string NetLinkFail = "NetEvent.NetLinkFail";
    public static string NetTryReconnect = "NetEvent.NetTryReconnect";
}
