/*
 * Six mass unit names numbered 0 to 5 in declaration order.
 */
namespace Com.Core
{
	public enum MassType
	{
		Mg,
		G,
		Kg,
		T,
		WT,
		YT
	}
}
