namespace Rendator
{
    /// <summary>
    /// Mails the app's logs to support.
    /// </summary>
    public interface IEmailSender
    {
        void Send();
    }
}
