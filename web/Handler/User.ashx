<%@ WebHandler Language="C#" Class="UserHandler" %>

using System.Web;

/// <summary>
/// 员工用户：查询、新增、修改、删除
/// </summary>
public class UserHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        UserSelect select = new GetModelHelper().GetPostModel<UserSelect>(context, out msg);
        if (select != null)
        {
            UserHelperData helper = new UserHelperData();
            switch (select.Type)
            {
                case EUserType.GetAllUser:
                    data = helper.GetAllUser(select.Zjm);
                    ok = data != null;
                    break;
                case EUserType.AddUser:
                    ok = helper.AddUser(select);
                    break;
                case EUserType.UpdateUser:
                    ok = helper.UpdateUser(select);
                    break;
                case EUserType.DeleteUser:
                    ok = helper.DeleteUser(select.dzyid);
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
