/// <summary>
/// Each layer index n here matches mask 1 &lt;&lt; n in GameLayermask, for example 8 to 256.
/// </summary>
public static class GameLayerConst
{
	public const int Character = 8;

	public const int Terrain = 9;

	public const int Friend = 12;

	public const int Enemy = 13;

	public const int Light = 14;
}
