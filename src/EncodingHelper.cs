/*
 * Converts strings to and from Base64 over UTF-8 bytes and checks whether a string decodes as
 * Base64.
 */
using System;
using System.Text;

namespace Rendator
{
    public static class EncodingHelper
    {
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData)
        {
            // Invalid Base64 makes Convert.FromBase64String throw a FormatException, which reaches
            // the caller.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
        }

        public static bool IsBase64(string base64String)
        {
            // A cheap length check comes first: with spaces ignored, a length not divisible by 4
            // fails, e.g. abc has 3 characters and returns false without any decoding.
            if (base64String.Replace(" ", string.Empty).Length % 4 != 0)
            {
                return false;
            }

            try
            {
                var base64Array = Convert.FromBase64String(base64String);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
