/*
 * Keeps one shared SQLiteConnection, created on first access by the platform's ISqlLite
 * implementation through DependencyService. The private constructor prevents instances, and the
 * lock keeps concurrent first calls from opening two connections.
 */
using SQLite;
using Xamarin.Forms;

namespace Rendator
{
    using SQLite;

    public class SqlLitePortable
    {
        private SqlLitePortable()
        {
        }

        private static SQLiteConnection _connection = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Gets the shared connection.
        /// </summary>
        /// <value>The instance.</value>
        public static SQLiteConnection Instance
        {
            get
            {
                lock (padlock)
                {
                    if (_connection == null)
                    {
                        // If no ISqlLite is registered, DependencyService.Get returns null and
                        // this line throws; _connection stays null, so the next access tries
                        // again.
                        _connection = DependencyService.Get<Rendator.Interfaces.ISqlLite>().GetConnection();
                    }
                    return _connection;
                }
            }
        }
    }
}
