// Stands in for the Android head's ISharedPreference (the phone's SharedPreferences): booleans
// kept in a small JSON file in the data folder.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Rendator.Phone
{
    /// <summary>
    /// The app's boolean preferences, in preferences.json; a missing key reads false.
    /// </summary>
    public class SharedPreference : ISharedPreference
    {
        readonly string path;
        readonly Dictionary<string, bool> values;

        public SharedPreference(string dataFolder)
        {
            path = Path.Combine(dataFolder, "preferences.json");
            values = File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, bool>>(File.ReadAllText(path))
                : new Dictionary<string, bool>();
        }

        public bool GetBoolean(string key)
        {
            lock (values)
            {
                return values.TryGetValue(key, out var value) && value;
            }
        }

        public void SetBoolean(string key, bool value)
        {
            lock (values)
            {
                values[key] = value;
                File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
            }
        }
    }
}
