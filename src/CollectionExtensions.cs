/*
 * Turns a string dictionary into key=value pairs joined by ampersands, with no leading question
 * mark and no encoding of keys or values.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Collection extensions.
/// </summary>
public static class CollectionExtensions
{
    public static string ToQueryString(this IDictionary<string, string> dict)
    {
        if (dict.Count == 0)
        {
            return string.Empty;
        }
        var sb = new StringBuilder();
        int counter = 0;
        bool isLastPair = false;
        foreach (var key in dict.Keys)
        {
            // The counter marks the final key, so only the pairs before it get a trailing
            // ampersand; {a:1, b:2} gives a=1&b=2.
            if (counter == dict.Count - 1)
            {
                isLastPair = true;
            }
            if (isLastPair)
            {
                sb.AppendFormat("{0}={1}", key, dict[key]);
            }
            else
            {
                sb.AppendFormat("{0}={1}&", key, dict[key]);
            }
            counter++;
        }
        return sb.ToString();
    }
}
