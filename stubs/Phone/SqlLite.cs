// Stands in for the Android head's ISqlLite: the app's SQLite database file, here in the data
// folder instead of the phone's app storage.
using System.IO;
using SQLite;

namespace Rendator.Phone
{
    /// <summary>
    /// Opens the app's database file, rendator.db3 in the data folder.
    /// </summary>
    public class SqlLite : Rendator.Interfaces.ISqlLite
    {
        readonly string path;

        public SqlLite(string dataFolder)
        {
            path = Path.Combine(dataFolder, "rendator.db3");
        }

        public SQLiteConnection GetConnection() => new SQLiteConnection(path);
    }
}
