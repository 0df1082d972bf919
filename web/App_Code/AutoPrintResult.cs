using System.Web;

/// <summary>
/// AutoPrintResult 的摘要说明
/// </summary>
public class AutoPrintResult
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string wzlj { get; set; }
    /// <summary>
    /// web路径
    /// </summary>
    public string phurl { get; set; }
    /// <summary>
    /// One row for automatic printing, tying a product and outbound document to its image.
    /// </summary>
    public string spbh { get; set; }
    public string ckdjbh { get; set; }
    public string shengccj { get; set; }
    public string dwmch { get; set; }
    public string spmch { get; set; }



}
