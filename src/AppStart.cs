using UnityEngine;

/// <summary>
/// Bootstrap on the scene root. RunMode stays develop unless the scene's component sets another
/// runMode. The bundles ship in StreamingAssets, so they are ready as soon as this wakes and Main
/// can start.
/// </summary>
public class AppStart : MonoBehaviour
{
    public const int RunDevelop = 0;
    public const int RunSDK4399 = 1;
    public const int RunSDKLorreLin = 2;

    public static int RunMode = RunDevelop;
    public static int ServerType;
    public static bool UseAssetbundle = true;
    public static bool AssetbundleUpdateOk;

    /// <summary>
    /// Run mode chosen in the scene, copied into RunMode on Awake.
    /// </summary>
    public int runMode = RunDevelop;

    private void Awake()
    {
        RunMode = runMode;
        AssetbundleUpdateOk = true;
    }
}
