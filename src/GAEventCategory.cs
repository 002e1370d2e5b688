/*
 * Supplies fixed analytics event category text, here the network error category.
 */
namespace Rendator
{
    public struct GAEventCategory
    {
                 
        public static string NetworkErrorCategory
        {
            get { return "Network Error"; }
        }                


    }
}
