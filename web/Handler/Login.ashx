<%@ WebHandler Language="C#" Class="LoginHandler" %>

using System.Web;

/// <summary>
/// 员工登录、修改密码
/// </summary>
public class LoginHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        LoginSelect select = new GetModelHelper().GetPostModel<LoginSelect>(context, out msg);
        if (select != null)
        {
            LoginHelper helper = new LoginHelper();
            switch (select.Type)
            {
                case ELogin.Login:
                    ok = helper.IsLogin(select.lgname, select.pwd, out msg, out data);
                    break;
                case ELogin.ChangePwd:
                    data = helper.ChangePwd(select.pwd, select.newPwd, select.dzyid);
                    ok = (int)data == 1;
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
