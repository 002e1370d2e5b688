/*
 * Keeps device facts in static fields that are set by other code and read back anywhere. It also
 * offers key-value storage in two kinds. Booleans go straight to the platform ISharedPreference
 * service. Strings are AES-encrypted with Crypto before being inserted into the config table, and
 * are decrypted on read. The push token is one such encrypted string stored under a fixed key.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;
using Rendator.Interfaces;

namespace Rendator
{
    public class DeviceUtils
    {
        /// <summary>
        /// These stay at zero or null until the matching setter runs, and nothing stops a read
        /// before then.
        /// </summary>
        static int ScreenWidth, ScreenHeight;
        static string OS;
        static string DeviceId;

        public DeviceUtils()
        {

        }

        static IConfigTable ConfigStore {
            get { return ConfigTable.Instance; }
        }
		
        public static bool getBoolean(string key)
        {
            return DependencyService.Get<ISharedPreference>().GetBoolean(key);
        }

        public static void setBoolean(string key, bool value)
        {
            DependencyService.Get<ISharedPreference>().SetBoolean(key, value);
        }

        public static void SetString(string key, string value)
        {
            var valueEncrypted = Crypto.EncryptAES(value);
            ConfigStore.Insert(new Config() { Key = key, Value = valueEncrypted});
        }

        public static string GetString(string key)
        {
            var config = ConfigStore.Get(key);
            // A missing key returns null without calling Crypto, so null is how callers tell that
            // a key is absent.
            string decryptStr = null;
            if(config != null) {
                decryptStr = Crypto.DecryptAES(config.Value);
            }
            return decryptStr;
        }

        public static int GetScreenHeight()
        {
            return ScreenHeight;
        }

        public static void SetScreenHeight(int screenHeight)
        {
            ScreenHeight = screenHeight;
        }

        public static int GetScreenWidth()
        {
            return ScreenWidth;
        }

        public static void SetScreenWidth(int screenWidth)
        {
            ScreenWidth = screenWidth;
        }

        public static string GetOS()
        {
            return OS;
        }

        public static void SetOS(string oS)
        {
            OS = oS;
        }

        public static string GetDeviceId()
        {
            return DeviceId;
        }

        public static void SetDeviceId(string deviceId)
        {
            DeviceId = deviceId;
        }

        public static string GetDeviceToken()
        {
            return GetString("push_token");
        }

        public static void SetDeviceToken(string deviceToken)
        {
            SetString("push_token", deviceToken);
        }

        /// <summary>
        /// Staging is detected by ".stg" appearing anywhere in the package name, which is looked up
        /// again on each read.
        /// </summary>
        public static bool IsAppStaging
        {
            get
            {
                return DependencyService.Get<IInfoService>().PackageName.Contains(".stg");
            }
        }

    }
}
