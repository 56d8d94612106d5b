/*
 * Declares ConnectCallBack, a delegate with no parameters and no return value.
 */
namespace Com.Net
{
	public delegate void ConnectCallBack();
}
