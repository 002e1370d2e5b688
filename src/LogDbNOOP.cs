/*
 * ILogDb implementation that stores nothing. Inserts and deletes return 0, Get returns null,
 * GetAll returns a new empty list, and DeleteLogsOlderThan returns true. Instance creates one
 * shared object on first use, the same way LogDb does.
 */
using System.Collections.Generic;

namespace Rendator
{
    public class LogDbNOOP : ILogDb
    {
        private static LogDbNOOP _instance = null;

        private static readonly object padlock = new object();

        public LogDbNOOP()
        {
        }

        /// <summary>
        /// The lock means concurrent first calls create only one instance.
        /// </summary>
        public static LogDbNOOP Instance
        {
            get
            {
                lock (padlock)
                {
                    if (_instance == null)
                    {
                        _instance = new LogDbNOOP();
                    }

                    return _instance;
                }
            }
        }

        public int Delete(int id)
        {
            return 0;
        }

        public bool DeleteLogsOlderThan(uint days)
        {
            // Returns true even though nothing is deleted.
            return true;
        }

        public Rendator.Log Get(int id)
        {
            return null;
        }

        public IEnumerable<Rendator.Log> GetAll()
        {
            return new List<Rendator.Log>();
        }
        public int Insert(Rendator.BaseView view, string method)
        {
            return 0;
        }

        public int Insert(Rendator.Log entity)
        {
            return 0;
        }

        public int Insert<T>(Rendator.DataTransferObject<T> data, string apiEndPoint)
        {
            return 0;
        }
    }
}
