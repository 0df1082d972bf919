<%@ WebHandler Language="C#" Class="RoleHandler" %>

using System;
using System.Collections.Generic;
using System.Web;

/// <summary>
/// 角色：查询、新增、修改、删除，角色人员，角色权限（表单字段）
/// </summary>
public class RoleHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        Dictionary<string, string> form = new GetModelHelper().GetKeyValue(context, out msg);
        if (form != null)
        {
            try
            {
                RoleHelperData helper = new RoleHelperData();
                ERoleType type = (ERoleType)Enum.Parse(typeof(ERoleType), Field(form, "type"));
                int roleId;
                int.TryParse(Field(form, "roleId"), out roleId);
                string roleName = Field(form, "roleName");
                string gnid = Field(form, "gnid");
                string dzyids = Field(form, "dzyidArr");
                string[] dzyidArr = string.IsNullOrEmpty(dzyids) ? new string[0] : dzyids.Split(',');
                switch (type)
                {
                    case ERoleType.GetRoles:
                        data = helper.GetRoles();
                        ok = data != null;
                        break;
                    case ERoleType.AddRole:
                        ok = helper.AddRole(roleName, Flag(form, "isPrint"), Flag(form, "isDelete"), Flag(form, "isImport"), Flag(form, "isUpload"), Flag(form, "beactive"));
                        break;
                    case ERoleType.UpdateRole:
                        ok = helper.UpdateRole(Flag(form, "isPrint"), Flag(form, "isDelete"), Flag(form, "isImport"), Flag(form, "isUpload"), roleId, roleName, Flag(form, "beactive"));
                        break;
                    case ERoleType.DeleteRole:
                        ok = helper.DeleteRole(roleId, out msg);
                        break;
                    case ERoleType.GetUserByRole:
                        data = helper.GetUserWithRole(roleId);
                        ok = data != null;
                        break;
                    case ERoleType.AddUserToRole:
                        ok = helper.AddUserToRole(dzyidArr, roleId);
                        break;
                    case ERoleType.DeleteUserWithRole:
                        ok = helper.DelUserFromRole(dzyidArr, roleId);
                        break;
                    case ERoleType.UpdateRoleGn:
                        ok = helper.UpdateRoleGnid(roleId, Flag(form, "isPrint"), Flag(form, "isDelete"), Flag(form, "isImport"), Flag(form, "isUpload"), gnid);
                        break;
                    default:
                        msg = "unknown type";
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.Error("RoleHandler", ex.Message);
                msg = ex.Message;
                ok = false;
            }
        }
        HttpHelper.WriteResult(context, ok, msg, data);
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        string value;
        return form.TryGetValue(name, out value) ? value : null;
    }

    /// <summary>
    /// true/false (or 1/0); missing or empty gives null
    /// </summary>
    static bool? Flag(Dictionary<string, string> form, string name)
    {
        string value = Field(form, name);
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }
        return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
