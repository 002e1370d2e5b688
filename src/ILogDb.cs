/*
 * Contract for a log store: read, insert and delete by id, insert entries built from a view or a
 * transfer object, and prune old logs.
 */
using System.Collections.Generic;

namespace Rendator
{
    public interface ILogDb
    {
        IEnumerable<Log> GetAll();

        Log Get(int id);

        int Delete(int id);

        int Insert(Log entity);

        int Insert(BaseView view, string method);

        bool DeleteLogsOlderThan(uint days);

        int Insert<T>(DataTransferObject<T> data, string apiEndPoint);
    }
}
