/*
 * Carries the filters for one request: a type string, text filters for name, batch, maker and
 * document, a start and end range kept as strings, and integer page index and page size.
 */
using System.Web;

/// <summary>
/// ThirdRequest 的摘要说明
/// </summary>
public class ThirdRequest
{
	public ThirdRequest()
	{
	}
/// <summary>
/// 分类：1发票,2随货同行,3质检报告
/// </summary>
    public string type { get; set; }
    public string spmch { get; set; }
    public string pihao { get; set; }
    public string shengccj { get; set; }
    public string djbh { get; set; }
    public string start { get; set; }
    public string end { get; set; }
    public int pageIndex { get; set; }
    public int pageSize { get; set; }
}
