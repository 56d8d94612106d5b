/*
 * Typed conversion that takes a TJson input and returns a TValue result.
 */
namespace LitJson
{
	public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
