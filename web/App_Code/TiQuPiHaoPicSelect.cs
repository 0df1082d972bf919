using System;
using System.Web;

/// <summary>
/// Filter for batch-number picture queries. Every filter value, dates included, is held as a
/// string, so parsing is left to the code that builds the query.
/// </summary>
public class TiQuPiHaoPicSelect
{
    public ETiQuPiHaoType Type { get; set; }
    /// <summary>
    /// 单位名称
    /// </summary>
    public string Dwmch { get; set; }
    /// <summary>
    /// 登记表
    /// </summary>
    public string Djbh { get; set; }
    /// <summary>
    /// 开始时间
    /// </summary>
    public string StartTime { get; set; }
    /// <summary>
    /// 结束时间
    /// </summary>
    public string EndTime { get; set; }
    /// <summary>
    /// 批号
    /// </summary>
    public string Pihao { get; set; }
    /// <summary>
    /// 分类编号
    /// </summary>
    public string Flbh { get; set; }
    public string Zjm { get; set; }
    /// <summary>
    /// 是否已整理
    /// </summary>
    public string IsYz { get; set; }
    public string Wzjl { get; set; }
    /// <summary>
    /// 商品编号
    /// </summary>
    public string Spid { get; set; }
    /// <summary>
    /// 商品批号
    /// </summary>
    public string Spph { get; set; }
}
