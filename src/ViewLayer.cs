/// <summary>
/// None is 0, and 2, 4, 8 and 16 are separate bits, leaving 1 unused.
/// </summary>
public enum ViewLayer
{
	None,
	BaseUI = 2,
	UI2 = 4,
	TopUI = 8,
	MessageUI = 16
}
