/*
 * Declares a callback type that receives an effect name as a string.
 */
namespace Com.Core
{
	public delegate void EffectCallBack(string effect);
}
