/*
 * Reads and updates the cb_User table through SqlHelper for login checks and password changes.
 * Each method creates its own SqlHelper instance. IsLogin also joins the user to its roles and
 * returns a status message and the role rows through out parameters.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

/// <summary>
/// LoginHelper 的摘要说明
/// </summary>
public class LoginHelper
{
    public LoginHelper()
    {
    }
    /// <summary>
    /// 获取登录名
    /// </summary>
    /// <returns></returns>
    public object GetLgName()
    {
        SqlHelper sqlHelper = new SqlHelper();
        // Returns an anonymous list that holds only the lgnname column of every user.
        var data = sqlHelper.Helper.Queryable<cb_User>().Select(it => new { lgnname = it.lgnname }).ToList();
        return data;
    }
    /// <summary>
    /// 登陆，检测登录名和密码，返回登录名为指定登录名的列表
    /// </summary>
    /// <param name="lgname"></param>
    /// <param name="pwd"></param>
    /// <returns></returns>
    public List<Models.cb_User> UserLogin(string lgname, string pwd)
    {
        SqlHelper sqlHelper = new SqlHelper();
        // Matches both the login name and kl exactly. An empty list means no match, and duplicate
        // logins would give several rows.
        List<cb_User> list = sqlHelper.Helper
          .Queryable<Models.cb_User>()
          .Where(it => it.lgnname == lgname && it.kl == pwd)
          .ToList();

        return list;
    }

    /// <summary>
    /// 修改密码
    /// </summary>
    /// <param name="oldPwd">原密码</param>
    /// <param name="newPwd">新密码</param>
    /// <param name="dzyid">用户ID</param>
    /// <returns></returns>
    public int ChangePwd(string oldPwd, string newPwd, string dzyid)
    {
        SqlHelper sqlHelper = new SqlHelper();
        int tag = 0;
        // Confirms the old password for this dzyid before any update is made.
        var count = sqlHelper.Helper.Queryable<Models.cb_User>().Where(it => it.dzyid == dzyid && it.kl == oldPwd).Count();
        if (count > 0)
        {
            cb_User user = new cb_User();
            user.dzyid = dzyid;
            user.kl = newPwd;

            // Only the kl column is written, with dzyid as the WHERE key. The other fields of the
            // new cb_User are not sent.
            tag = sqlHelper.Helper.Updateable(user).UpdateColumns(it => new { it.kl }).WhereColumns(it => new { it.dzyid }).ExecuteCommand();

            // The result is 0 when the old password does not match, 1 when at least one row was
            // updated, and 2 when the update touched no rows.
            if (tag > 0)
            {
                tag = 1;
            }
            else
            {
                tag = 2;
            }

        }
        return tag;
    }

    /// <summary>
    /// 判断当前用户状态，并返回用户对应的菜单列表
    /// </summary>
    /// <param name="lgnname">登录名</param>
    /// <param name="pwd">密码</param>
    /// <param name="msg">消息</param>
    /// <param name="obj">登录后菜单数据</param>
    /// <returns>登陆后返回菜单列表</returns>
    public bool IsLogin(string lgnname, string pwd, out string msg, out object obj)
    {
        SqlHelper sqlHelper = new SqlHelper();

        //判断是否存在此登录名及密码
        int cnt = sqlHelper.Helper.Queryable<Models.cb_User>().Where(a => a.lgnname == lgnname && a.kl == pwd).Count();
        if (cnt <= 0)
        {
            msg = "登录名或密码错误，请重试";
            obj = null;
            return false;
        }

        // This is an inner join of user, T_RoleAndUser and T_JueSe. It gives one row per role the
        // user holds, with that role's permission flags and Gnid.
        var list = sqlHelper.Helper.Queryable<Models.cb_User, Models.T_RoleAndUser, Models.T_JueSe>((a, b, c) => a.dzyid == b.Dzyid && b.Jsid == c.Jsid).Where((a, b, c) =>a.lgnname==lgnname && a.kl == pwd).Select((a, b, c) => new { dzyid = a.dzyid, dzyname = a.dzyname, JsName = c.JsName, Jsid = c.Jsid, IsDelete = c.IsDelete, IsImport = c.IsImport, IsUpload = c.IsUpload, IsPrint = c.IsPrint, Gnid =c.Gnid}).ToList();

        if (list.Count <= 0)
        {
            msg = "该用户尚未分配角色，请分配角色后重新登录";
            obj = null;
            return false;
        }
        else
        {
            msg = "登录成功";
            // On success, obj holds the list of role rows, not a single object.
            obj = list;
            return true;
        }
    }
}
