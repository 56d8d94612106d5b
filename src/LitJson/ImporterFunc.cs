/*
 * Non-generic conversion that takes one input object and returns another object.
 */
namespace LitJson
{
	internal delegate object ImporterFunc(object input);
}
