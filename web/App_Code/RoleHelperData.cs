/*
 * Manages roles and their user links through SqlSugar, with each method building its own
 * SqlHelper. T_JueSe rows hold the roles, and T_RoleAndUser rows tie a dzyid to a role's Jsid.
 * Permission flags and Gnid are written only by AddRole and UpdateRoleGnid, while UpdateRole
 * changes only the name and active state. DeleteRole refuses to run while any link row still
 * points at the role.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Models;
using SqlSugar;

/// <summary>
/// RoleHelperData 的摘要说明
/// </summary>
public class RoleHelperData
{
    public RoleHelperData()
    {
    }

    /// <summary>
    /// 查询所有角色
    /// </summary>
    /// <returns></returns>
    public object GetRoles()
    {
        SqlHelper helper = new SqlHelper();
        List<Models.T_JueSe> list = helper.Helper.Queryable<Models.T_JueSe>().ToList();

        return list;
    }

    /// <summary>
    /// 新增角色
    /// </summary>
    /// <param name="roleName"></param>
    /// <param name="isPrint"></param>
    /// <param name="isDelete"></param>
    /// <param name="isImport"></param>
    /// <param name="isUpload"></param>
    /// <returns></returns>
    public bool AddRole(string roleName, bool? isPrint, bool? isDelete, bool? isImport, bool? isUpload,bool? beactive)
    {
        SqlHelper helper = new SqlHelper();
        Models.T_JueSe model = new Models.T_JueSe();
        model.JsName = roleName;
        model.IsPrint = isPrint;
        model.IsDelete = isDelete;
        model.IsImport = isImport;
        model.IsUpload = isUpload;
        model.Beactive = beactive;
        model.Gnid = "";
        int count = helper.Helper.Insertable<T_JueSe>(model).ExecuteCommand();

        return count > 0;
    }

    /// <summary>
    /// 更新角色
    /// </summary>
    /// <param name="isPrint"></param>
    /// <param name="isDelete"></param>
    /// <param name="isImport"></param>
    /// <param name="isUpload"></param>
    /// <param name="roleId"></param>
    /// <param name="roleName"></param>
    /// <returns></returns>
    public bool UpdateRole(bool? isPrint, bool? isDelete, bool? isImport, bool? isUpload, int roleId, string roleName,bool? beactive)
    {
        SqlHelper helper = new SqlHelper();
        // Reads the stored row and changes only JsName and Beactive, so the permission flags and
        // Gnid are written back with their stored values.
        Models.T_JueSe model = helper.Helper.Queryable<Models.T_JueSe>().Where(a => a.Jsid == roleId).First();
        model.JsName = roleName;
        model.Beactive = beactive;
        int count = helper.Helper.Updateable<T_JueSe>(model).ExecuteCommand();

        return count > 0;
    }

    /// <summary>
    /// 删除角色
    /// </summary>
    /// <param name="roleId"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool DeleteRole(int roleId, out string msg)
    {
        SqlHelper helper = new SqlHelper();
        // Counts the link rows for this role. Deletion goes ahead only when there are none, so a
        // role with members is never removed here.
        var memberCount = helper.Helper.Queryable<Models.T_RoleAndUser>().Where(a => a.Jsid == roleId).Count();
        if (memberCount <= 0)
        {
            int count = helper.Helper.Deleteable<T_JueSe>().Where(a => a.Jsid == roleId).ExecuteCommand();
            // Gives the success text when a row was deleted, and the failure text when none
            // matched, for example an unknown roleId.
            msg = count > 0 ? "操作成功" : "操作失败";
            return count > 0;
        }
        else
        {
            msg = "该角色下存在人员，不能删除。";
            return false;
        }
    }

    /// <summary>
    /// 查询角色下面的人员
    /// </summary>
    /// <param name="roleId"></param>
    /// <returns></returns>
    public object GetUserWithRole(int roleId)
    {
        SqlHelper helper = new SqlHelper();
        SqlSugarClient db = helper.Helper;
        // Inner-joins roles, links and users, so a link whose dzyid has no cb_User row is left
        // out. The result is a list of anonymous objects, empty when the role has no members.
        var list = db.Queryable<T_JueSe, T_RoleAndUser, cb_User>((a, b, c) => a.Jsid == b.Jsid && b.Dzyid == c.dzyid)
            .Where((a, b, c) => a.Jsid == roleId)
            .Select((a, b, c) => new { Jsid = a.Jsid, dzyid = c.dzyid, dzyname = c.dzyname }).ToList();

        return list;
    }

    /// <summary>
    /// 角色添加用户
    /// </summary>
    /// <param name="dzyidArr"></param>
    /// <param name="roleId"></param>
    /// <returns></returns>
    public bool AddUserToRole(string[] dzyidArr, int roleId)
    {
        SqlHelper helper = new SqlHelper();
        List<T_RoleAndUser> modelList = new List<T_RoleAndUser>();
        // Builds one link row per id and inserts them all in one call, without checking for links
        // that already exist.
        foreach (var dzyid in dzyidArr)
        {
            T_RoleAndUser model = new T_RoleAndUser();
            model.Dzyid = dzyid;
            model.Jsid = roleId;
            modelList.Add(model);
        }
        int count = helper.Helper.Insertable<T_RoleAndUser>(modelList.ToArray()).ExecuteCommand();
        return count > 0;
    }

    /// <summary>
    /// 删除用户下的角色
    /// </summary>
    /// <param name="dzyidArr"></param>
    /// <param name="roleId"></param>
    /// <returns></returns>
    public bool DelUserFromRole(string[] dzyidArr, int roleId)
    {
        SqlHelper helper = new SqlHelper();
        // Contains on the array becomes an IN filter, so only this role's links for the listed ids
        // are removed. Returns false when none matched.
        int count = helper.Helper.Deleteable<T_RoleAndUser>().Where(a => a.Jsid == roleId && dzyidArr.Contains(a.Dzyid)).ExecuteCommand();
        return count > 0;
    }

    /// <summary>
    /// Rewrites Gnid and the four permission flags of a stored role, leaving its name and active
    /// state unchanged. Returns true when the update touched a row.
    /// </summary>
    public bool UpdateRoleGnid(int roleId, bool? isPrint, bool? isDelete, bool? isImport, bool? isUpload, string gnid)
    {
        SqlHelper helper = new SqlHelper();
        Models.T_JueSe model = helper.Helper.Queryable<Models.T_JueSe>().Where(a => a.Jsid == roleId).First();
        model.Gnid = gnid;
        model.IsPrint = isPrint;
        model.IsDelete = isDelete;
        model.IsImport = isImport;
        model.IsUpload = isUpload;
        int count = helper.Helper.Updateable<T_JueSe>(model).ExecuteCommand();

        return count > 0;
    }
}
