namespace Rendator
{
    /// <summary>
    /// The platform's loading indicator over the whole screen.
    /// </summary>
    public interface IProgressDialog
    {
        void Show();

        void Show(string message);

        void Dismiss();
    }
}
