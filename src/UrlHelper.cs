/*
 * Appends query parameters to URL strings and picks ? or & by whether a ? is already present, e.g.
 * api/x with page 2 becomes api/x?page=2&per_page=20.
 */
namespace Rendator
{
    public static class UrlHelper
    {
        public static string AddPageQueryParam(string targetUrl, int page, int count = 20)
        {
            targetUrl = AddQueryParameter(targetUrl, "page=", page.ToString());
            targetUrl = AddQueryParameter(targetUrl, "per_page=", count.ToString());
            return targetUrl;
        }

        public static string AddQueryParameter(string url, string querykey, string queryvalue)
        {
            return url + (url.Contains("?") ? "&" : "?") + querykey + queryvalue;
        }
    }
}
