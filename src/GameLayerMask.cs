/// <summary>
/// Single-bit masks equal to 1 &lt;&lt; index for each GameLayerConst layer, with Default as 1
/// &lt;&lt; 0.
/// </summary>
public enum GameLayermask
{
	Default = 1,
	Character = 256,
	Terrain = 512,
	Friend = 4096,
	Light = 16384,
	Enemy = 8192
}
