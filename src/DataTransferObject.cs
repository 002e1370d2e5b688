/*
 * Wraps a result payload with a success flag, which is false unless set, and an Error that logging
 * reads on failure.
 */
using System.Net.Http;

namespace Rendator
{
    public class DataTransferObject<T>
    {
        public DataTransferObject(T data)
        {
            Data = data;
        }

        public T Data { get; set; }

        public bool IsSuccess { get; set; }

        public Error Error { get; set; }
    }
}
