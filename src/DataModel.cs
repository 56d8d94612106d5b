/// <summary>
/// An internal class with no members, so its instances carry no state.
/// </summary>
internal class DataModel
{
}
