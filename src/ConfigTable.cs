namespace Rendator
{
    /// <summary>
    /// SQLite-backed IConfigTable on the connection held by SqlLitePortable.
    /// </summary>
    public class ConfigTable : IConfigTable
    {
        private static ConfigTable _instance = null;
        private static readonly object padlock = new object();
        private readonly SQLite.SQLiteConnection _connection;

        public ConfigTable()
        {
            _connection = SqlLitePortable.Instance;
            _connection.CreateTable<Config>();
        }

        public static ConfigTable Instance
        {
            get
            {
                lock (padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new ConfigTable();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Writes the row, replacing the one stored under the same key.
        /// </summary>
        public int Insert(Config config)
        {
            return _connection.InsertOrReplace(config);
        }

        /// <summary>
        /// The row of the key, or null when none is stored.
        /// </summary>
        public Config Get(string key)
        {
            return _connection.Find<Config>(key);
        }
    }
}
