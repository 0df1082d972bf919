using System.Web;

public class HttpHelper
{
    public HttpHelper()
    {
    }

    /// <summary>
    /// Returns the trimmed query-string value, or null when the context or the parameter is
    /// missing.
    /// </summary>
    public static string GetParam(HttpContext context, string name)
    {
        if (context != null)
        {
            string value = context.Request.QueryString[name];
            return value == null ? null : value.Trim();
        }
        return null;
    }
}
