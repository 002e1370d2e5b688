/*
 * Keyed storage of Config rows; ConfigTable implements it over SQLite.
 */
namespace Rendator
{
    public interface IConfigTable
    {
        int Insert(Config config);

        Config Get(string key);
    }
}
