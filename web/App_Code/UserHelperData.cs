/*
 * Runs user lookups and edits against the cb_User table, each method opening its own SqlHelper.
 * The write methods report success when at least one row is affected. DeleteUser also clears the
 * user's role assignments.
 */
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

/// <summary>
/// UserHelperData 的摘要说明
/// </summary>
public class UserHelperData
{
    public UserHelperData()
    {
    }

    /// <summary>
    /// 根据查询字符串查询用户信息
    /// </summary>
    /// <param name="zjm">要查询的内容</param>
    /// <returns></returns>
    public object GetAllUser(string zjm)
    {
        SqlHelper helper = new SqlHelper();
        // Returns every user whose dzyname or zjm contains the text, as a List<cb_User> typed as
        // object.
        List<Models.cb_User> list = helper.Helper.Queryable<cb_User>().Where(a => a.dzyname.Contains(zjm) || a.zjm.Contains(zjm)).ToList();
        return list;
    }
    /// <summary>
    /// 添加用户
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public bool AddUser(Models.cb_User user)
    {
        SqlHelper helper = new SqlHelper();
        int result = helper.Helper.Insertable(user).ExecuteCommand();
        return result > 0;
    }

    /// <summary>
    /// 修改用户
    /// </summary>
    /// <param name="user"></param>
    /// <returns></returns>
    public bool UpdateUser(Models.cb_User user)
    {
        SqlHelper helper = new SqlHelper();
        int result = helper.Helper.Updateable(user).ExecuteCommand();
        return result > 0;
    }

    /// <summary>
    /// 删除用户
    /// </summary>
    /// <param name="dzyid"></param>
    /// <returns></returns>
    public bool DeleteUser(string dzyid)
    {
        SqlHelper helper = new SqlHelper();
        var result = helper.Helper.Deleteable<Models.cb_User>().Where(a => a.dzyid == dzyid).ExecuteCommand();

        //同时删除用户角色表中的角色信息
        helper.Helper.Deleteable<T_RoleAndUser>().Where(a => a.Dzyid == dzyid).ExecuteCommand();
        // The result reflects only the cb_User delete. Role rows are removed in a separate command
        // even when no user row matched.
        return result > 0;
    }
}
