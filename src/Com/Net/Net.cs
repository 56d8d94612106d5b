/*
 * Connection status values plus the status and data callback delegate types.
 */
namespace Com.Net
{
	public enum NetStatus
	{
		None,
		LinkFail,
		Linking,
		LinkOk,
		LinkTimeout
	}

	public delegate void NetStatusCallback(NetStatus status);

	public delegate void NetDataCallback(INetData receiveData);
}
