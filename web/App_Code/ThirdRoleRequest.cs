/*
 * Request payload carrying a type, dwbh, credentials and integer paging fields pageIndex and
 * pageSize, which default to zero.
 */
using System.Web;

/// <summary>
///ThirdRoleRequest 的摘要说明
/// </summary>
public class ThirdRoleRequest
{
	public ThirdRoleRequest()
	{
	}

    public string type { get; set; }

    public string dwbh { get; set; }
    public string username { get; set; }
    public string password { get; set; }
    public int pageIndex { get; set; }
    public int pageSize { get; set; }
}
