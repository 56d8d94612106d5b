/*
 * Parameterless factory delegate that returns an IJsonWrapper.
 */
namespace LitJson
{
	public delegate IJsonWrapper WrapperFactory();
}
