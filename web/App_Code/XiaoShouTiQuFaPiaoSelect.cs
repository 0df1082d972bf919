using System;
using System.Web;

/// <summary>
/// XiaoShouTiQuFaPiaoSelect 的摘要说明
/// </summary>
public class XiaoShouTiQuFaPiaoSelect
{
    /// <summary>
    /// 销售开票确认结果
    /// </summary>
    public ETiQuType Type { get; set; }

    /// <summary>
    /// 单位名称
    /// </summary>
    public string Dwmch { get; set; }

    /// <summary>
    /// 单据编号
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

    /// <summary>
    /// 助记码
    /// </summary>
    public string Zjm { get; set; }

    /// <summary>
    /// 单据号集合
    /// </summary>
    public int[] DjsnArr { get; set; }

    /// <summary>
    /// 有无验证内容
    /// </summary>
    public string IsYz { get; set; }

    /// <summary>
    /// Carried alongside IsYz; no meaning is assigned to it in this class.
    /// </summary>
    public string Wzjl { get; set; }
}
