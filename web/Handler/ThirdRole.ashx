<%@ WebHandler Language="C#" Class="ThirdRoleHandler" %>

using System.Web;
using Newtonsoft.Json.Linq;

/// <summary>
/// 外送单位账号：增删改查，账号及单位列表
/// </summary>
public class ThirdRoleHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        // The body can be read once: keep it as JSON and read each model from it.
        JObject body = new GetModelHelper().GetPostModel<JObject>(context, out msg);
        if (body != null)
        {
            ThirdRoleRequest request = body.ToObject<ThirdRoleRequest>();
            ThirdRole role = new ThirdRole();
            int total = 0;
            switch (request.type)
            {
                case "add":
                    ok = role.Add(request.dwbh, request.username, request.password);
                    break;
                case "delete":
                    ok = role.Delete(request.dwbh, request.username);
                    break;
                case "update":
                    ok = role.Update(request.dwbh, request.username, request.password);
                    break;
                case "list":
                    data = new { rows = role.GetThirdRoles(request.dwbh, request.username, request.pageIndex, request.pageSize, ref total), total = total };
                    ok = true;
                    break;
                case "roles":
                    data = new { rows = role.GetAllThirdRoles(body.ToObject<ThirdRoleSelect>(), ref total), total = total };
                    ok = true;
                    break;
                case "units":
                    data = new { rows = role.GetAllDwbh(body.ToObject<ThirdRoleSelect>(), ref total), total = total };
                    ok = true;
                    break;
                default:
                    msg = "unknown type";
                    break;
            }
        }
        HttpHelper.WriteResult(context, ok, msg, data);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
