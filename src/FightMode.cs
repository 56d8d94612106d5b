/// <summary>
/// Fight modes start at 1, so default(FightMode), which is 0, names no mode.
/// </summary>
public enum FightMode
{
	Camp = 1,
	Survival,
	Team
}
