/*
 * Status values run 0 to 4, then STATUS_LIMIT jumps explicitly to 16.
 */
namespace Com.Core
{
	public enum STATUSTYPE
	{
		STATUS_NORMAL,
		STATUS_INVISIBLE,
		STATUS_PROTECT,
		STATUS_SPLIT,
		STATUS_OFFLINE,
		STATUS_LIMIT = 16
	}
}
