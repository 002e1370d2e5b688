using System.Collections.Generic;

namespace Rendator
{
    /// <summary>
    /// A model that also reads the reply's headers (X-Total-Count, X-Page).
    /// </summary>
    public interface IHeaderProvider
    {
        void Set(string input, Dictionary<string, string> header);
    }
}
