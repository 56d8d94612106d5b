/*
 * Internal enums with explicit numbering, where Action_Type skips ranges and pins later entries.
 */
namespace Com.Net
{
	internal enum Action_Type
	{
		actionNone,
		actionEnterMap,
		actionLeaveMap,
		actionKickBack,
		actionDisappear,
		/// <summary>
		/// The explicit 11 leaves 5 to 10 unused, and actionBeKill through actionExplode follow as
		/// 12 to 15.
		/// </summary>
		actionKill = 11,
		actionBeKill,
		actionSplit,
		actionSpit,
		actionExplode,
		actionGameOver = 20,
		actionReborn,
		actionQuitGame,
		/// <summary>
		/// 32768 exceeds the short maximum of 32767, so only wider types hold it.
		/// </summary>
		actionFailed = 32768
	}

	internal enum DATAARRAYTYPE
	{
		DATAARRAYTYPE_GAME_INFO = 5
	}

	internal enum GAMEORDERTYPE
	{
		GAMEORDER_LIST,
		GAMEORDER_MYORDER,
		GAMEORDER_APPEND,
		GAMEORDER_CHANGE
	}
}
