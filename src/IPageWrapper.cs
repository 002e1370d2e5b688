namespace Rendator
{
    /// <summary>
    /// The iOS tab wrapper around the main page.
    /// </summary>
    public interface IPageWrapper
    {
        void ClearTabPagesOnHome();

        void SwitchTabToDashboard();
    }
}
