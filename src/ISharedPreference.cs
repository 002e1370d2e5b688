namespace Rendator
{
    /// <summary>
    /// The platform's preferences, for booleans.
    /// </summary>
    public interface ISharedPreference
    {
        bool GetBoolean(string key);

        void SetBoolean(string key, bool value);
    }
}
