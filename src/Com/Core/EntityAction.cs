/*
 * Four entity action states numbered 0 to 3, so None is the default.
 */
namespace Com.Core
{
	public enum EntityAction
	{
		None,
		Idle,
		Run,
		Dead
	}
}
