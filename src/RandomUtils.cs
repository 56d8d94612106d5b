using System;

public class RandomUtils
{
    private static Random random = new Random();

    /// <summary>
    /// 0 to max-1, so the result can index a list of max items.
    /// </summary>
    public static int GetRandomInt(int max)
    {
        return GetRandomInt(0, max);
    }

    /// <summary>
    /// min to max-1; min itself when max is not above min.
    /// </summary>
    public static int GetRandomInt(int min, int max)
    {
        lock (random)
        {
            return max > min ? random.Next(min, max) : min;
        }
    }
}
