/*
 * Camp sides Melee, Red and Blue numbered 0 to 2, then NULL as 3.
 */
namespace Com.Core
{
	public enum Camp
	{
		Melee,
		Red,
		Blue, NULL
	}
}
