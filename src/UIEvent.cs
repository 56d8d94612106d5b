/// <summary>
/// Holds the event name strings for opening and closing full UI.
/// </summary>
public class UIEvent
{
    public static string OpenFullUI = "UIEvent.OpenFullUI";
    public static string CloseFullUI = "UIEvent.CloseFullUI";
}
