using System;
using System.Collections.Generic;
using System.Linq;

namespace Rendator
{
    /// <summary>
    /// SQLite-backed ILogDb. All instances share the single connection held by SqlLitePortable.
    /// </summary>
    public class LogDb : ILogDb
    {
        private static LogDb _instance = null;
        private static readonly object padlock = new object();
        private readonly SQLite.SQLiteConnection _connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="T:Rendator.LogDb"/> class.
        /// </summary>
        public LogDb()
        {
            _connection = SqlLitePortable.Instance;
            // CreateTable creates the Log table only when it does not exist yet, so every
            // construction may run it.
            _connection.CreateTable<Log>();
        }

        /// <summary>
        /// Gets the shared instance.
        /// </summary>
        /// <value>The instance.</value>
        public static LogDb Instance
        {
            get
            {
                // The lock keeps two threads from both creating the first instance.
                lock (padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new LogDb();
                    }
                    return _instance;
                }
            }
        }


        /// <summary>
        /// Get all records of the Log table.
        /// </summary>
        /// <returns>The all.</returns>
        public IEnumerable<Log> GetAll()
        {
            // The query is deferred. It runs against the database each time the result is
            // enumerated.
            return (from i in _connection.Table<Log>() select i);
        }

        /// <summary>
        /// Gets the specified id of the Log table.
        /// </summary>
        /// <returns>The.</returns>
        /// <param name="id">Identifier.</param>
        public Log Get(int id)
        {
            // Returns null when no row has this id.
            return _connection.Table<Log>().FirstOrDefault(a => a.Id == id);
        }

        /// <summary>
        /// Delete the specified id of the Log table.
        /// </summary>
        /// <returns>The delete.</returns>
        /// <param name="id">Identifier.</param>
        public int Delete(int id)
        {
            // Returns the number of rows removed, 0 when the id does not exist.
            return _connection.Delete<Log>(id);
        }

        /// <summary>
        /// Inserts to the Log table
        /// </summary>
        /// <returns>The insert.</returns>
        /// <param name="entity">Entity.</param>
        public int Insert(Log entity)
        {
            return _connection.Insert(entity);
        }

        /// <summary>
        /// Insert to the Log table using specified view and method;
        /// </summary>
        /// <returns>The insert.</returns>
        /// <param name="view">View.</param>
        /// <param name="method">Method.</param>
        public int Insert(BaseView view, string method)
        {
            // Only the view's full type name and the method are stored. No error text or code is
            // recorded.
            return (_connection.Insert(new Log
            {
                ClassName = view.GetType().FullName,
                Method = method,
                CreatedAtUtc = DateTime.UtcNow.ToString("s"),
            }));
        }

        /// <summary>
        /// Deletes the logs older than specified days.
        /// </summary>
        /// <returns><c>true</c>, if logs older than was deleted, <c>false</c> otherwise.</returns>
        /// <param name="days">Days.</param>
        public bool DeleteLogsOlderThan(uint days)
        {
            // Cutoff is local midnight minus the given days. For example, days = 7 on the 10th
            // gives the 3rd at 00:00. It is compared in UTC, in the sortable format of CreatedAtUtc.
            DateTime currentDatetime = DateTime.Now;
            currentDatetime = new DateTime(currentDatetime.Year, DateTime.Now.Month, DateTime.Now.Day);
            DateTime previousDate = currentDatetime.AddDays(-1 * (int)days);
            previousDate = new DateTime(previousDate.Year, previousDate.Month, previousDate.Day);
            int result = _connection.Execute("DELETE FROM [Log] WHERE [CreatedAtUtc] <= ?", previousDate.ToUniversalTime().ToString("s"));
            // True only when at least one row was deleted. Nothing to delete returns false.
            return (result != 0);
        }

        /// <summary>
        /// Inserts to the DB using specified DataTransferObject  and apiendpoint.
        /// </summary>
        /// <returns>The insert.</returns>
        /// <param name="data">Data.</param>
        /// <param name="apiEndPoint">API end point.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public int Insert<T>(DataTransferObject<T> data, string apiEndPoint)
        {
            // Only failed responses are logged. A successful one writes nothing and returns 0.
            // Error must be set when IsSuccess is false, because its Message and Code are read.
            if (!data.IsSuccess)
            {
                return (_connection.Insert(new Log
                {
                    ClassName = string.Empty,
                    Method = apiEndPoint,
                    ErrorMessage = data.Error.Message,
                    ErrorCode = data.Error.Code,
                    CreatedAtUtc = DateTime.UtcNow.ToString("s"),
                }));
                
            }

            return 0;
        }
    }
}
