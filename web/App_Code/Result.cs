using System.Web;

/// <summary>
/// Result 的摘要说明
/// </summary>
public class Result
{
    /// <summary>
    /// Code and Message are the only fields, so a Result carries no payload.
    /// </summary>
    public EResultCode Code { get; set; }
    public string Message { get; set; }
}
