// Stands in for the Android head's IInfoService: the installed package's name and version.
namespace Rendator.Phone
{
    /// <summary>
    /// The package name and version of the app as installed.
    /// </summary>
    public class InfoService : IInfoService
    {
        public string PackageName => "com.rendator.mobile";

        public string AppVersionName => "1.0.0";

        public string AppVersionCode => "1";
    }
}
