/// <summary>
/// Three attribute kinds with implicit values 0, 1 and 2 in declaration order.
/// </summary>
public enum AttrType
{
	Len,
	Weight,
	Status
}
