/*
 * Covers outside-unit accounts: login and password change through ThirdLogin.ashx, account
 * administration through ThirdRole.ashx, and batch or order searches through ThirdRequest.ashx.
 * The ZjbgForSp.aspx page is also checked to redirect until a login succeeds. Each test calls Seed
 * for a fresh data set under a unique prefix. Searches must use the same Site that logged in,
 * because the session decides the unit whose orders are returned. Search type 1 to 4 chooses which
 * image table imgnum counts.
 */
using System.Net;
using System.Text.Json.Nodes;

namespace Site.Tests;

/// <summary>Outside units: login, accounts, searches (ThirdLogin/ThirdRole/ThirdRequest.ashx) and ZjbgForSp.aspx.</summary>
public class ThirdTests
{
    const string Page = "Menu/ThirdpartyDownload/ZjbgForSp.aspx";

    /// <summary>A unit (u+"D") with account u / "pw", another unit (u+"X"), goods u+"S" with batches P1/Q1 and
    /// P2/Q2, images per kind, and orders: O1 (own unit, two lines), O2 (other unit), O3 (own unit, 2023).</summary>
    static string Seed()
    {
        var u = Site.Unique("tr");
        Site.Insert("mchk", new { dwbh = u + "D", danwbh = u, dwmch = "单位" + u, zjm = "ZJ" + u });
        Site.Insert("mchk", new { dwbh = u + "X", danwbh = u + "X", dwmch = "别家" + u, zjm = "BJ" + u });
        Site.Insert("T_ThirdRole", new { UserName = u, Password = "pw", Dwbh = u + "D" });
        var s = u + "S";
        Site.Insert("spkfk", new { spid = s, spbh = "B" + u, spmch = "药" + u, zjm = "YZ" + u, dw = "盒", shpgg = "10mg", shengccj = "厂" + u, pizhwh = "国药准字" });
        Site.Insert("sphwph", new { spid = s, pihao = "P1", pihao2 = "Q1" });
        Site.Insert("sphwph", new { spid = s, pihao = "P2", pihao2 = "Q2" });
        Site.Insert("sphwimg", new { spid = s, spph = "Q1", phurl = "a" });
        Site.Insert("sphwimg", new { spid = s, spph = "Q1", phurl = "b" });
        Site.Insert("fapiaoimg", new { spid = s, pihao = "P1", phurl = "c" });
        Site.Insert("T_Shtximg", new { spid = s, pihao = "P2", phurl = "d" });
        // Three goods-level images with no batch; type 4 counts them on every batch row.
        for (int i = 0; i < 3; i++) Site.Insert("spimg", new { spid = s, tplx = "x", wzlj = "e" });
        Site.Insert("pf_ckhz", new { djbh = u + "O1", djbs = "XSA", rq = "2024-01-05", dwbh = u + "D", bm = "bm", ywy = "ywy" });
        Site.Insert("pf_ckhz", new { djbh = u + "O2", djbs = "XSA", rq = "2024-01-05", dwbh = u + "X", bm = "bm", ywy = "ywy" });
        // O2 belongs to the other unit and O3 falls outside the fixed 2024 range of Search, so
        // only O1 is found.
        Site.Insert("pf_ckhz", new { djbh = u + "O3", djbs = "XSA", rq = "2023-01-05", dwbh = u + "D", bm = "bm", ywy = "ywy" });
        Site.Insert("pf_ckmx", new { djbh = u + "O1", dj_sn = 1, spid = s, pihao = "P1", pihao2 = "Q1" });
        Site.Insert("pf_ckmx", new { djbh = u + "O1", dj_sn = 2, spid = s, pihao = "P2", pihao2 = "Q2" });
        return u;
    }

    /// <summary>
    /// Type 0 logs in; a type of 2 changes the password.
    /// </summary>
    static JsonNode Login(Site site, string user, string pwd) =>
        site.PostJson("Handler/ThirdLogin.ashx", new { Type = 0, lgname = user, pwd });

    /// <summary>
    /// Searches use a fixed 2024 date range, page 1 with size 10, and empty batch and maker
    /// filters.
    /// </summary>
    static JsonNode Search(Site site, string type, string spmch = "", string djbh = "") =>
        site.PostJson("Handler/ThirdRequest.ashx", new { type, spmch, pihao = "", shengccj = "", djbh, start = "2024-01-01", end = "2024-12-31", pageIndex = 1, pageSize = 10 });

    /// <summary>
    /// Uses a new Site with no session; the account handler answers without a third-party login.
    /// </summary>
    static JsonNode Role(object body) => new Site().PostJson("Handler/ThirdRole.ashx", body);

    /// <summary>
    /// Sends a raw GET so a 302 response stays visible instead of a followed page.
    /// </summary>
    static HttpResponseMessage Open(Site site) => site.Http.GetAsync(Page).Result;

    /// <summary>
    /// Joins each row as key=imgnum, for example "Q1=2,Q2=0".
    /// </summary>
    static string Counts(JsonNode r, string key) =>
        string.Join(",", r["Data"]!["rows"]!.AsArray().Select(x => (string)x![key]! + "=" + (int)x["imgnum"]!));

    [Fact]
    public void PageNeedsLoginThenSearchesBatchesWithReportCounts()
    {
        var u = Seed();
        var site = new Site();
        var before = Open(site);
        Assert.Equal(HttpStatusCode.Found, before.StatusCode);
        Assert.EndsWith("/Login.aspx", before.Headers.Location!.ToString());

        var login = site.Get("Login.aspx");
        Assert.Contains("Handler/ThirdLogin.ashx", login);
        Assert.Contains("\"" + Page + "\"", login);
        Assert.Equal(0, (int)Login(site, u, "pw")["Code"]!);

        Assert.Equal(HttpStatusCode.OK, Open(site).StatusCode);
        var html = site.Get(Page);
        Assert.Contains("../../Handler/ThirdRequest.ashx", html);
        Assert.Contains("type: \"3\"", html);
        Assert.Contains("\"../../ShowImage.aspx?type=sp&bh=\" + encodeURIComponent(d.spid)", html);

        // The zjm "YZ"+u found through spmch gives both batches. Q1 has two sphwimg images and Q2
        // has none.
        var r = Search(site, "3", "YZ" + u);
        Assert.Equal(2, (int)r["Data"]!["total"]!);
        Assert.Equal("Q1=2,Q2=0", Counts(r, "pihao2"));
        var row = r["Data"]!["rows"]![0]!;
        Assert.Equal(new[] { u + "S", "药" + u, "10mg", "厂" + u }, new[] { "spid", "spmch", "shpgg", "shengccj" }.Select(k => (string)row[k]!));
    }

    [Fact]
    public void WrongPasswordGivesMessageAndNoSession()
    {
        var u = Seed();
        var site = new Site();
        var r = Login(site, u, "bad");
        Assert.Equal(1, (int)r["Code"]!);
        Assert.Equal("登录名或密码错误，请重试", (string)r["Message"]!);
        // After a failed login the page still redirects, and a search is refused with Code 1 and
        // no Data.
        Assert.Equal(HttpStatusCode.Found, Open(site).StatusCode);
        var refused = Search(site, "3", "YZ" + u);
        Assert.Equal(1, (int)refused["Code"]!);
        Assert.Null(refused["Data"]);
    }

    [Fact]
    public void ChangePasswordNeedsTheOldOne()
    {
        var u = Seed();
        var site = new Site();
        var wrong = site.PostJson("Handler/ThirdLogin.ashx", new { Type = 2, lgname = u, pwd = "bad", newPwd = "new" });
        Assert.Equal(0, (int)wrong["Data"]!);
        Assert.Equal(1, (int)wrong["Code"]!);
        Assert.Equal("pw", Site.Scalar("SELECT Password FROM T_ThirdRole WHERE UserName=@p0", u));

        var ok = site.PostJson("Handler/ThirdLogin.ashx", new { Type = 2, lgname = u, pwd = "pw", newPwd = "new" });
        Assert.Equal(1, (int)ok["Data"]!);
        Assert.Equal(0, (int)ok["Code"]!);
        Assert.Equal("new", Site.Scalar("SELECT Password FROM T_ThirdRole WHERE UserName=@p0", u));
        Assert.Equal(0, (int)Login(site, u, "new")["Code"]!);
    }

    [Fact]
    public void AccountsAddUpdateDeleteListAndChoices()
    {
        var u = Seed();
        var dwbh = u + "D";
        Assert.Equal(0, (int)Role(new { type = "add", dwbh, username = u + "a", password = "p1" })["Code"]!);
        Assert.Equal(dwbh, Site.Scalar("SELECT Dwbh FROM T_ThirdRole WHERE UserName=@p0 AND Password='p1'", u + "a"));
        Site.Insert("T_ThirdRole", new { UserName = u + "b", Password = "x", Dwbh = u + "X" });

        Assert.Equal(0, (int)Role(new { type = "update", dwbh, username = u + "a", password = "p2" })["Code"]!);
        Assert.Equal("p2", Site.Scalar("SELECT Password FROM T_ThirdRole WHERE UserName=@p0", u + "a"));

        // dwbh=u and username=u match the three accounts u, u+"a" and u+"b". Page 2 of size 2
        // therefore holds one row.
        var page2 = Role(new { type = "list", dwbh = u, username = u, pageIndex = 2, pageSize = 2 })["Data"]!;
        Assert.Equal(3, (int)page2["total"]!);
        Assert.Single(page2["rows"]!.AsArray());
        // The own unit's zjm limits the list to that unit's accounts.
        var own = Role(new { type = "list", dwbh = "ZJ" + u, username = "", pageIndex = 1, pageSize = 10 })["Data"]!;
        Assert.Equal(u + "," + u + "a", string.Join(",", own["rows"]!.AsArray().Select(x => (string)x!["UserName"]!).Order()));

        // The roles listing gives the account with its unit name, and its rows have no Password.
        var roles = Role(new { type = "roles", dwmch = "别家" + u, UserName = "", PageIndex = 1, PageSize = 10 })["Data"]!;
        Assert.Equal(1, (int)roles["total"]!);
        Assert.Equal(new[] { u + "b", "别家" + u }, new[] { "UserName", "dwmch" }.Select(k => (string)roles["rows"]![0]![k]!));
        Assert.Null(roles["rows"]![0]!["Password"]);

        // The name matches unit D and the zjm matches unit X, and both come back, so these filters
        // widen the result.
        var units = Role(new { type = "units", dwmch = "单位" + u, zjm = "BJ" + u, PageIndex = 1, PageSize = 10 })["Data"]!;
        Assert.Equal(2, (int)units["total"]!);
        Assert.Equal(dwbh + "," + u + "X", string.Join(",", units["rows"]!.AsArray().Select(x => (string)x!["dwbh"]!).Order()));

        Assert.Equal(0, (int)Role(new { type = "delete", dwbh, username = u + "a" })["Code"]!);
        Assert.Null(Site.Scalar("SELECT 1 FROM T_ThirdRole WHERE UserName=@p0", u + "a"));
        // An account of the other unit cannot be deleted under this unit's dwbh.
        Assert.Equal(1, (int)Role(new { type = "delete", dwbh, username = u + "b" })["Code"]!);
        Assert.Equal("unknown type", (string)Role(new { type = "bogus" })["Message"]!);
    }

    [Fact]
    public void SearchesByGoodsAndByOwnOrders()
    {
        var u = Seed();
        var site = new Site();
        Login(site, u, "pw");
        // fapiaoimg is matched on pihao P1 and T_Shtximg on pihao P2, so each type finds one
        // image.
        Assert.Equal("P1=1,P2=0", Counts(Search(site, "1", "药" + u), "pihao"));
        Assert.Equal("P1=0,P2=1", Counts(Search(site, "2", "药" + u), "pihao"));
        Assert.Equal("Q1=2,Q2=0", Counts(Search(site, "3", "药" + u), "pihao2"));
        Assert.Equal("Q1=3,Q2=3", Counts(Search(site, "4", "药" + u), "pihao"));

        // only the logged-in unit's orders in the date range; imgnum counts the images of their lines
        Assert.Equal(u + "O1=1", Counts(Search(site, "1", djbh: u), "djbh"));
        Assert.Equal(u + "O1=1", Counts(Search(site, "2", djbh: u), "djbh"));
        var zjbg = Search(site, "3", djbh: u);
        // Line Q1 has two sphwimg images and Q2 none, giving 2 for O1.
        Assert.Equal(u + "O1=2", Counts(zjbg, "djbh"));
        Assert.Equal("单位" + u, (string)zjbg["Data"]!["rows"]![0]!["dwmch"]!);
        Assert.Equal("unknown type", (string)Search(site, "9")["Message"]!);
    }
}
