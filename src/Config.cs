using SQLite;

namespace Rendator
{
    /// <summary>
    /// A row of the config table: a key and its encrypted value.
    /// </summary>
    public class Config
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
