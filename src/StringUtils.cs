public class StringUtils
{
    /// <summary>
    /// True for null and for "".
    /// </summary>
    public static bool isEmpty(string str)
    {
        return string.IsNullOrEmpty(str);
    }
}
