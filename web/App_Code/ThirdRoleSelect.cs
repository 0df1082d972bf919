using System.Web;
using Newtonsoft.Json.Linq;

/// <summary>
/// 单位选择类
/// </summary>
public class ThirdRoleSelect
{
    public string UserName { get; set; }
    public string dwmch { get; set; }
    public string zjm { get; set; }
    /// <summary>
    /// Paging values are passed through unchecked, so the caller keeps PageIndex and PageSize
    /// positive.
    /// </summary>
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
}
