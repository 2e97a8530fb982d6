/*
 * Formatting helpers: one writes a time span as hours:minutes:seconds, the other writes an integer
 * with a dot between groups of three digits.
 */
using UnityEngine;
using System;
using System.Text;

public static class MyExtensions
{
    public static string ToBonusTimeString(this TimeSpan span)
    {
        // Days are not included, so 26 hours prints as 02:00:00.
        return string.Format("{0:00}:{1:00}:{2:00}", span.Hours, span.Minutes, span.Seconds);
    }

    public static string ToMoneyFormat(this int value)
    {
        var str = value.ToString();
        if (str == null) return str;

        var mass = str.ToCharArray();

        var sb = new StringBuilder();
        int count = 0;
        // Walks the digits from the right and puts a dot before each full group of three unless it
        // is the first digit; 1234567 gives 1.234.567.
        for (int i = mass.Length - 1; i >= 0; i--)
        {
            count++;
            sb.Insert(0, mass[i]);

            if (count % 3 == 0 && i > 0)
            {
                sb.Insert(0, '.');
            }

        }
        return sb.ToString();
    }
}
