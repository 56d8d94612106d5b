/*
 * Enums for monster ids, birth kinds, id-list kinds, move modes and role actions used in network
 * code. Entries with explicit numbers, such as the seven-digit monster ids, MOVEMODE_STOP at 255
 * and ROLE_FCM_DISABLE at 11, keep those exact values.
 */
namespace Com.Net
{
	public enum Monster_Type
	{
		MONSTER_DOT = 1010001,
		MONSTER_THORN = 1010011,
		MONSTER_SPORE = 1010021
	}

	/// <summary>
	/// Same names as Monster_Type but numbered 0, 1 and 2, so a value cannot be cast between the
	/// two enums.
	/// </summary>
	public enum Monster_TypeType
	{
		MONSTER_DOT,
		MONSTER_THORN,
		MONSTER_SPORE
	}

	public enum Monster_Born_Type
	{
		MONSTER_NORMAL = 0,
		MONSTER_NEWBORN = 1
	}

	internal enum IDLISTTYPE
	{
		IDLISTTYPE_NONE,
		IDLISTTYPE_ROLE_DISAPPEAR,
		IDLISTTYPE_BATCH_KILL,
		IDLISTTYPE_THORNS_BATCH_KILL
	}

	public enum MOVE_MODE
	{
		MOVEMODE_NORMAL,
		MOVEMODE_SPLIT,
		MOVEMODE_STOP = 255
	}

	public enum RoleInfo_Action
	{
		RIA_NONE,
		RIA_ADD,
		RIA_UPDATE
	}

	public enum Role_Action
	{
		ROLE_NONE = 0,
		ROLE_NEW = 1,
		ROLE_DELETE = 2,
		ROLE_SELECT = 3,
		ROLE_SELECT_IDX = 4,
		ROLE_CONNECT = 5,
		ROLE_UNDO_DEL = 6,
		ROLE_FCM_DISABLE = 11
	}
}
