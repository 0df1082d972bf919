<%@ WebHandler Language="C#" Class="ThirdLoginHandler" %>

using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Models;

/// <summary>
/// 外送单位登录、修改密码；登录成功后 Session["dwbh"] = 单位编号
/// </summary>
public class ThirdLoginHandler : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        LoginSelect select = new GetModelHelper().GetPostModel<LoginSelect>(context, out msg);
        if (select != null)
        {
            ThirdRole role = new ThirdRole();
            switch (select.Type)
            {
                case ELogin.Login:
                    List<T_ThirdRole> list;
                    ok = role.IsLogin(select.lgname, select.pwd, out msg, out list);
                    if (ok)
                    {
                        context.Session["dwbh"] = list[0].Dwbh;
                    }
                    data = list;
                    break;
                case ELogin.ChangePwd:
                    data = role.ChangePwd(select.pwd, select.newPwd, select.lgname);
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
