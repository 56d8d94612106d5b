/*
 * Entity kinds with explicit values 0 to 5, which keeps each number stable if entries are
 * reordered.
 */
namespace Com.Core
{
	public enum EntityType
	{
		Parent = 0,
		Snake = 1,
		Myself = 2,
		Light = 3,
		Thorn = 4,
		Spore = 5
	}
}
