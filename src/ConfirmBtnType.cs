/// <summary>
/// Five confirm-button kinds, Ok through Continue, numbered 0 to 4.
/// </summary>
public enum ConfirmBtnType
{
	Ok,
	Sure,
	Relive,
	Cancel,
	Continue
}
