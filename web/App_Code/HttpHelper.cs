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

    /// <summary>
    /// Writes a handler's answer as JSON {Code, Message, Data}; Code is Error when ok is false.
    /// </summary>
    public static void WriteResult(HttpContext context, bool ok, string msg, object data)
    {
        context.Response.ContentType = "application/json";
        context.Response.Write(Newtonsoft.Json.JsonConvert.SerializeObject(new { Code = ok ? EResultCode.Success : EResultCode.Error, Message = msg, Data = data }));
    }
}
