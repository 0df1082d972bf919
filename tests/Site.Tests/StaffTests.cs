/*
 * Drives the staff handlers over HTTP against a seeded database and then checks the stored rows
 * through Site.Scalar. SeedUser and SeedRole insert rows directly under unique ids, so tests do
 * not see each other's data. Login and User take JSON with a Type field, while Role takes form
 * fields with a lowercase type. Every response carries Code (0 for success, 1 for refusal), a
 * Message and Data; Ok asserts the code and, when given, the message.
 */
using System.Text.Json.Nodes;

namespace Site.Tests;

/// <summary>Staff side: Login.ashx, User.ashx, Role.ashx.</summary>
public class StaffTests
{
    const string Login = "Handler/Login.ashx", User = "Handler/User.ashx", Role = "Handler/Role.ashx";
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own Site.
    /// </summary>
    readonly Site site = new();

    /// <summary>
    /// The login name equals the id. The display name is the fixed prefix plus the id, which later
    /// tests rely on.
    /// </summary>
    static string SeedUser(string pwd = "pw1")
    {
        var id = Site.Unique("stf");
        Site.Insert("cb_User", new { dzyid = id, dzyname = "员工" + id, lgnname = id, kl = pwd, zjm = "ZJ" + id });
        return id;
    }

    /// <summary>
    /// Jsid is read back by the unique role name, then each member id is linked to the role. The
    /// fixed flags (print yes, delete no) are what the login test expects.
    /// </summary>
    static int SeedRole(string gnid = "", params string[] members)
    {
        var name = Site.Unique("角色");
        Site.Insert("T_JueSe", new { JsName = name, IsPrint = true, IsDelete = false, IsImport = true, IsUpload = false, Beactive = true, Gnid = gnid });
        var jsid = int.Parse(Site.Scalar("SELECT Jsid FROM T_JueSe WHERE JsName=@p0", name));
        foreach (var m in members) Site.Insert("T_RoleAndUser", new { Jsid = jsid, Dzyid = m });
        return jsid;
    }

    static void Ok(JsonNode r, int code = 0, string message = null)
    {
        Assert.Equal(code, (int)r["Code"]);
        if (message != null) Assert.Equal(message, (string)r["Message"]);
    }

    /// <summary>
    /// Posts form fields, not JSON, which is what Role.ashx reads.
    /// </summary>
    JsonNode PostRole(object fields) => site.PostForm(Role, fields);

    /// <summary>
    /// MySQL GROUP_CONCAT yields NULL when the role has no links. Otherwise it gives ids sorted and
    /// comma-joined, for example "a,b".
    /// </summary>
    static string Members(int jsid) => Site.Scalar("SELECT GROUP_CONCAT(Dzyid ORDER BY Dzyid) FROM T_RoleAndUser WHERE Jsid=@p0", jsid);

    [Fact]
    public void StaffLoginGivesMenuRowsOrSaysWhyNot()
    {
        var id = SeedUser();
        var jsid = SeedRole("1,5", id);
        var r = site.PostJson(Login, new { Type = "Login", lgname = id, pwd = "pw1" });
        Ok(r, 0, "登录成功");
        // Data is an array of user-and-role rows; with one role there is exactly one row.
        var row = r["Data"].AsArray().Single();
        Assert.Equal(id, (string)row["dzyid"]);
        Assert.Equal(jsid, (int)row["Jsid"]);
        Assert.StartsWith("角色", (string)row["JsName"]);
        Assert.True((bool)row["IsPrint"]);
        Assert.False((bool)row["IsDelete"]);
        Assert.Equal("1,5", (string)row["Gnid"]);

        Ok(site.PostJson(Login, new { Type = "Login", lgname = id, pwd = "wrong" }), 1, "登录名或密码错误，请重试");
        var noRole = SeedUser();
        // A valid user with no T_RoleAndUser link gets a refusal with its own message, separate
        // from the wrong-password one.
        Ok(site.PostJson(Login, new { Type = "Login", lgname = noRole, pwd = "pw1" }), 1, "该用户尚未分配角色，请分配角色后重新登录");
        // A numeric Type is not recognised as any action.
        Ok(site.PostJson(Login, new { Type = 1 }), 1, "unknown type");
    }

    [Fact]
    public void ChangePasswordNeedsTheOldOneAndTheNewOneLogsIn()
    {
        var id = SeedUser();
        SeedRole("", id);
        var r = site.PostJson(Login, new { Type = "ChangePwd", dzyid = id, pwd = "bad", newPwd = "pw2" });
        // A failed change returns Data 0 with Code 1 and leaves the stored password untouched.
        Assert.Equal(0, (int)r["Data"]);
        Ok(r, 1);
        Assert.Equal("pw1", Site.Scalar("SELECT kl FROM cb_User WHERE dzyid=@p0", id));

        r = site.PostJson(Login, new { Type = "ChangePwd", dzyid = id, pwd = "pw1", newPwd = "pw2" });
        Assert.Equal(1, (int)r["Data"]);
        Ok(r);
        Assert.Equal("pw2", Site.Scalar("SELECT kl FROM cb_User WHERE dzyid=@p0", id));
        Ok(site.PostJson(Login, new { Type = "Login", lgname = id, pwd = "pw2" }), 0, "登录成功");
        Ok(site.PostJson(Login, new { Type = "Login", lgname = id, pwd = "pw1" }), 1);
    }

    [Fact]
    public void UsersAreListedAddedUpdatedAndDeletedWithTheirRoleLinks()
    {
        string id = Site.Unique("stf"), name = Site.Unique("张");
        Ok(site.PostJson(User, new { Type = "AddUser", dzyid = id, dzyname = name, lgnname = id, kl = "k1", zjm = "Z" + id.ToUpper() }));
        Assert.Equal(name + "|k1", Site.Scalar("SELECT CONCAT(dzyname,'|',kl) FROM cb_User WHERE dzyid=@p0", id));

        // The same Zjm filter finds the user by part of the id or by the start of the name.
        foreach (var part in new[] { id.Substring(1), name.Substring(0, 6) })
        {
            var list = site.PostJson(User, new { Type = "GetAllUser", Zjm = part });
            Ok(list);
            Assert.Equal(id, (string)list["Data"].AsArray().Single()["dzyid"]);
        }

        Ok(site.PostJson(User, new { Type = "UpdateUser", dzyid = id, dzyname = "李" + id, lgnname = id, kl = "k2", zjm = "L" }));
        Assert.Equal("李" + id + "|k2", Site.Scalar("SELECT CONCAT(dzyname,'|',kl) FROM cb_User WHERE dzyid=@p0", id));

        var jsid = SeedRole("", id);
        // Deleting a user also removes that user's role links; a second delete of the same id
        // returns Code 1.
        Ok(site.PostJson(User, new { Type = "DeleteUser", dzyid = id }));
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM cb_User WHERE dzyid=@p0", id));
        Assert.Null(Members(jsid));
        Ok(site.PostJson(User, new { Type = "DeleteUser", dzyid = id }), 1);
        Ok(site.PostJson(User, new { Type = 9 }), 1, "unknown type");
    }

    [Fact]
    public void RolesAreAddedListedRenamedAndDeletedOnlyWhenEmpty()
    {
        var name = Site.Unique("角色");
        Ok(PostRole(new { type = "AddRole", roleName = name, isPrint = "true", isDelete = "false", beactive = "true" }));
        var jsid = int.Parse(Site.Scalar("SELECT Jsid FROM T_JueSe WHERE JsName=@p0", name));
        // CONCAT_WS skips NULLs, so the trailing '|' shows that Gnid is stored as an empty string.
        // "true" and "false" are stored as 1 and 0.
        Assert.Equal("1|0|1|", Site.Scalar("SELECT CONCAT_WS('|',IsPrint,IsDelete,Beactive,Gnid) FROM T_JueSe WHERE Jsid=@p0", jsid));

        // "0" is accepted as the listing type.
        var roles = PostRole(new { type = "0" });
        Ok(roles);
        Assert.Contains(roles["Data"].AsArray(), r => (int)r["Jsid"] == jsid && (string)r["JsName"] == name);

        Ok(PostRole(new { type = "UpdateRole", roleId = jsid, roleName = name + "改", beactive = "false" }));
        Assert.Equal(name + "改|0", Site.Scalar("SELECT CONCAT(JsName,'|',Beactive) FROM T_JueSe WHERE Jsid=@p0", jsid));

        var id = SeedUser();
        Site.Insert("T_RoleAndUser", new { Jsid = jsid, Dzyid = id });
        // A role that still has members is refused and its row stays.
        Ok(PostRole(new { type = "DeleteRole", roleId = jsid }), 1, "该角色下存在人员，不能删除。");
        Assert.Equal("1", Site.Scalar("SELECT COUNT(*) FROM T_JueSe WHERE Jsid=@p0", jsid));
        Site.Exec("DELETE FROM T_RoleAndUser WHERE Jsid=@p0", jsid);
        // "3" is accepted as the delete type and succeeds once the links are gone.
        Ok(PostRole(new { type = "3", roleId = jsid }), 0, "操作成功");
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM T_JueSe WHERE Jsid=@p0", jsid));

        Ok(PostRole(new { type = "GetUserNoRole" }), 1, "unknown type");
        Ok(PostRole(new { type = "NoSuchType" }), 1);
    }

    [Fact]
    public void RoleMembersAreAddedListedRemovedAndPermissionsSet()
    {
        string a = SeedUser(), b = SeedUser();
        // User a also belongs to a second role, so the removal below can be checked not to touch
        // it.
        var other = SeedRole("", a);
        var jsid = SeedRole();
        Ok(PostRole(new { type = "AddUserToRole", roleId = jsid, dzyidArr = a + "," + b }));
        Assert.Equal(string.Join(",", new[] { a, b }.Order()), Members(jsid));

        var members = PostRole(new { type = "GetUserByRole", roleId = jsid });
        Ok(members);
        Assert.Equal(new[] { a, b }.Order(), members["Data"].AsArray().Select(m => (string)m["dzyid"]).Order());
        Assert.Contains(members["Data"].AsArray(), m => (string)m["dzyname"] == "员工" + a && (int)m["Jsid"] == jsid);

        Ok(PostRole(new { type = "DeleteUserWithRole", roleId = jsid, dzyidArr = a }));
        Assert.Equal(b, Members(jsid));
        Assert.Equal(a, Members(other));

        // Sets the role's Gnid list and its four permission flags in one call; "false" and "true"
        // are stored as 0 and 1.
        Ok(PostRole(new { type = "UpdateRoleGn", roleId = jsid, gnid = "2,7,9", isPrint = "false", isDelete = "true", isImport = "false", isUpload = "true" }));
        Assert.Equal("2,7,9|0|1|0|1", Site.Scalar("SELECT CONCAT_WS('|',Gnid,IsPrint,IsDelete,IsImport,IsUpload) FROM T_JueSe WHERE Jsid=@p0", jsid));
    }
}
