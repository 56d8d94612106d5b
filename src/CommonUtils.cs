using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CommonUtils
{
    /// <summary>
    /// Converts a config cell to type: int, uint and float parse with the invariant culture, bool
    /// is true for "1" or "true", string is kept as is, List&lt;string&gt; splits on ',' (trimmed,
    /// empty items dropped). A cell that does not parse, or another type, gives null.
    /// </summary>
    public static object GetValue(string value, Type type)
    {
        if (type == typeof(string))
        {
            return value;
        }
        if (value == null)
        {
            return null;
        }
        if (type == typeof(int))
        {
            int i;
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? (object)i : null;
        }
        if (type == typeof(uint))
        {
            uint u;
            return uint.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out u) ? (object)u : null;
        }
        if (type == typeof(float))
        {
            float f;
            return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? (object)f : null;
        }
        if (type == typeof(bool))
        {
            value = value.Trim();
            return value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
        }
        if (type == typeof(List<string>))
        {
            List<string> list = new List<string>();
            foreach (string item in value.Split(','))
            {
                if (item.Trim().Length > 0)
                {
                    list.Add(item.Trim());
                }
            }
            return list;
        }
        return null;
    }

    /// <summary>
    /// Seconds as minutes and seconds: 125 gives "02:05".
    /// </summary>
    public static string GetTimeForMS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// Seconds as hours, minutes and seconds: 3725 gives "01:02:05".
    /// </summary>
    public static string GetTimeForHMS(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// The mass as shown to the player, a whole number.
    /// </summary>
    public static string GetUserMass(double mass)
    {
        return Math.Floor(mass).ToString("0", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Mass from weight by the same formula as MySelf.UpdateMass: weight 10 gives "10".
    /// </summary>
    public static string GetUserMassByWeight(uint weight)
    {
        return GetUserMass(Math.Floor(Math.Pow(weight / Mathf.PI, 6) / 130 + 2));
    }
}
