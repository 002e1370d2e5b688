/*
 * Replaces runs of any of the given separator characters with one string and drops empty pieces,
 * e.g. "a,,b;" with , and ; and "-" gives "a-b".
 */
using System;

namespace Rendator
{
	public static class Exts
	{
		public static string Replace(this string s, char[] separators, string newVal)
		{
			string[] temp;

			temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			return String.Join(newVal, temp);
		}
	}
}
