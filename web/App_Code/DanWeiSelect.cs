using System.Web;

/// <summary>
/// DanWeiSelect 的摘要说明
/// </summary>
public class DanWeiSelect
{
    /// <summary>
    /// type falls back to the enum's zero value when not set.
    /// </summary>
    public EDanWei type { get; set; }
    /// <summary>
    /// 客户分类编号
    /// </summary>
    public string khflbh { get; set; }
    /// <summary>
    /// 业务员编号
    /// </summary>
    public string yjbh { get; set; }
    /// <summary>
    /// 组织编号
    /// </summary>
    public string zzbh { get; set; }

    /// <summary>
    /// These flags are strings, not bools, so unset values stay null.
    /// </summary>
    public string isYz { get; set; }
    public string isEnd { get; set; }
    /// <summary>
    /// 图片路径用于判断是否上传
    /// </summary>
    public string bhurl { get; set; }
    /// <summary>
    /// 单位识别码
    /// </summary>
    public string hzcode { get; set; }
    /// <summary>
    /// 本地路径
    /// </summary>
    public string wzlj { get; set; }

    public string zjm { get; set; }
}
