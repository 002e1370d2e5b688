using System;
using Newtonsoft.Json.Linq;

namespace Rendator
{
    /// <summary>
    /// JSON extensions for extending the functionality of the Newtonsoft JSON library.
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// Determines whether or not the specified token is "empty" in any way.  It
        /// can be either empty, null, empty string, or contain empty children tokens.
        /// </summary>
        public static bool IsNullOrEmpty(this JToken token)
        {
            // Numbers, booleans and whitespace-only strings never count as empty. Only the five
            // listed cases do.
            return (token == null) ||
                   (token.Type == JTokenType.Array && !token.HasValues) ||
                   (token.Type == JTokenType.Object && !token.HasValues) ||
                   (token.Type == JTokenType.String && token.ToString() == String.Empty) ||
                   (token.Type == JTokenType.Null);
        }
    }
}
