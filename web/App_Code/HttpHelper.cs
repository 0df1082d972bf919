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
    /// True when the request is a multipart post, i.e. an upload.
    /// </summary>
    public static bool IsUpload(HttpContext context)
    {
        return (context.Request.ContentType ?? "").StartsWith("multipart/", System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Turns posted form fields (see GetKeyValue) into a model whose property names they carry; null stays null.
    /// </summary>
    public static T FormModel<T>(System.Collections.Generic.Dictionary<string, string> form)
    {
        return form == null ? default(T) : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(Newtonsoft.Json.JsonConvert.SerializeObject(form));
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
