/// <summary>
/// Print request pairing a document number with its page link.
/// </summary>
public class AutoPrintModel
{
    /// <summary>
    /// 单据编号
    /// </summary>
    public string Djbh { get; set; }

    /// <summary>
    /// 单据链接
    /// </summary>
    public string url { get; set; }
}
