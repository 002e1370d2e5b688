namespace Rendator
{
    /// <summary>
    /// Callbacks of a service call.
    /// </summary>
    public interface IServiceResponse
    {
        void Success(BaseEntity entity);

        void Failure(Error error);
    }
}
