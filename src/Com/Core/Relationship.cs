/*
 * Three relationship values pinned to the explicit numbers 0, 1 and 2.
 */
namespace Com.Core
{
	public enum Relationship
	{
		Myself = 0,
		Friend = 1,
		Enemy = 2
	}
}
