/*
 * Non-generic callback that writes an object to a JsonWriter.
 */
namespace LitJson
{
	internal delegate void ExporterFunc(object obj, JsonWriter writer);
}
