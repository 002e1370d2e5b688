namespace Rendator
{
    /// <summary>
    /// The installed app's package name and version.
    /// </summary>
    public interface IInfoService
    {
        string PackageName { get; }

        string AppVersionName { get; }

        string AppVersionCode { get; }
    }
}
