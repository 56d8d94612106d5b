/*
 * Two gender values where Female is 0 and therefore the default value.
 */
namespace Com.Core
{
	public enum Gender
	{
		Female,
		Male
	}
}
