namespace Rendator.Interfaces
{
    /// <summary>
    /// The platform's SQLite database of the app.
    /// </summary>
    public interface ISqlLite
    {
        SQLite.SQLiteConnection GetConnection();
    }
}
