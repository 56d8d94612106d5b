using UnityEngine;

/// <summary>
/// Bundle update state. No update is downloaded here: the bundles are the ones shipped with the
/// application, so the latest stream version is the application's version.
/// </summary>
public class ClientUpdate
{
    public static string LatestStreamVersion = Application.version;
}
