using System.Web;

/// <summary>
/// ImgDownLoadWithYinZh 的摘要说明
/// </summary>
public class ImgDownLoadWithYinZh
{
    /// <summary>
    /// Download request for one image; IsYz chooses whether the seal is applied.
    /// </summary>
    public ImgDownLoadWithYinZh()
    { }
    /// <summary>
    /// 文件路径
    /// </summary>
    public string Wzlj { get; set; }
    /// <summary>
    /// 图片类型
    /// </summary>
    public string Tplx { get; set; }

    /// <summary>
    /// 印章
    /// </summary>
    public bool IsYz { get; set; }
}
