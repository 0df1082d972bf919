using System.Web;

/// <summary>
/// PicturePath 的摘要说明
/// </summary>
public class PicturePath
{
    /// <summary>
    /// All three fields are strings; rq and ontime carry no date type.
    /// </summary>
    public string Url { get; set; }
    public string rq { get; set; }
    public string ontime { get; set; }
}
