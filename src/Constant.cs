/*
 * Static settings for the app: the API root and four tables keyed by Enum.ThemeType. The tables
 * hold the OAuth2 client id, the OAuth2 secret, and the Android and iOS support links. Each table
 * has one entry for each of Rendator, Ellazo and Torronix.
 */
using System.Collections.Generic;

namespace Rendator
{
    /// <summary>
    /// Settings of each theme's app, and the API host.
    /// </summary>
    public static class Constant
    {
        /// <summary>
        /// The root of the backend API, with a trailing "/". The phone's start sets it.
        /// </summary>
        public static string API_URL = "https://fleet-mobile-api.example/";

        /// <summary>
        /// Indexing with a theme absent from a table throws KeyNotFoundException, so a new
        /// ThemeType needs an entry in every table here.
        /// </summary>
        public static Dictionary<Enum.ThemeType, string> OAUTH2_CLIENT_ID = new Dictionary<Enum.ThemeType, string>
        {
            { Enum.ThemeType.Rendator, "rendator-mobile" },
            { Enum.ThemeType.Ellazo, "ellazo-mobile" },
            { Enum.ThemeType.Torronix, "torronix-mobile" }
        };

        /// <summary>
        /// Holds one entry per theme, under the same key as its client id in OAUTH2_CLIENT_ID.
        /// </summary>
        public static Dictionary<Enum.ThemeType, string> OAUTH2_SECRET = new Dictionary<Enum.ThemeType, string>
        {
            { Enum.ThemeType.Rendator, "rendator-mobile-secret" },
            { Enum.ThemeType.Ellazo, "ellazo-mobile-secret" },
            { Enum.ThemeType.Torronix, "torronix-mobile-secret" }
        };

        public static Dictionary<Enum.ThemeType, string> ANDROID_SUPPORT_LINK = new Dictionary<Enum.ThemeType, string>
        {
            { Enum.ThemeType.Rendator, "https://support.rendator.example/android" },
            { Enum.ThemeType.Ellazo, "https://support.ellazo.example/android" },
            { Enum.ThemeType.Torronix, "https://support.torronix.example/android" }
        };

        /// <summary>
        /// Keyed like ANDROID_SUPPORT_LINK, one link per theme for the other platform.
        /// </summary>
        public static Dictionary<Enum.ThemeType, string> IOS_SUPPORT_LINK = new Dictionary<Enum.ThemeType, string>
        {
            { Enum.ThemeType.Rendator, "https://support.rendator.example/ios" },
            { Enum.ThemeType.Ellazo, "https://support.ellazo.example/ios" },
            { Enum.ThemeType.Torronix, "https://support.torronix.example/ios" }
        };
    }
}
