/*
 * Holds bracketed hex color tags and wraps text between a tag and the closing "[-]" marker.
 */
using UnityEngine;

public static class ColorUtils
{
    public const string GREEN = "[89f64f]";
    public const string COLOR_NAME_GREEN = "[83db8a]";
    public const string COLOR_NAME_RED = "[f6776d]";
    public const string COLOR_NAME_WHITE = "[ffffff]";
    public const string COLOR_RANK_NAME_RED = "[eb0546]";
    public const string COLOR_RANK_NAME_GREEN = "[1fcd5c]";

    public static string GetColorStr(string text, string color)
    {
        // For example, ("Hi", GREEN) gives "[89f64f]Hi[-]".
        return color + text + "[-]";
    }
}
