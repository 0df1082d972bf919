/*
 * Tests the DanWei, Goods, ZiZhi and OtherFiles handlers end to end. Each test seeds rows with
 * Site.Insert, using values made by Site.Unique so they don't clash with other data. It then posts
 * JSON or a multipart form to a handler and checks three things: the reply's Code, Message and
 * Data; the tables, read back through Site.Scalar; and the upload folders under Site.Root. The
 * delete steps come last in each test, and repeating a delete is expected to fail or report false.
 */
using System.Text.Json.Nodes;

namespace Site.Tests;

/// <summary>Unit and goods licences, qualification categories, other files (DanWei, Goods, ZiZhi, OtherFiles handlers).</summary>
public class LicenceTests
{
    readonly Site site = new();

    /// <summary>
    /// Returns one named field from each row of the reply's Data array, in reply order, so an
    /// Assert.Equal on the result also checks the order of the rows.
    /// </summary>
    static string[] Values(JsonNode res, string name) => res["Data"].AsArray().Select(r => (string)r[name]).ToArray();

    /// <summary>
    /// Code 0 means success; the whole reply is the assertion message, so a failure shows the
    /// handler's own Message.
    /// </summary>
    static void Ok(JsonNode res) => Assert.True((int)res["Code"] == 0, res.ToJsonString());

    /// <summary>
    /// A refusal is Code 1 with a Message containing the given text, which may be only part of it.
    /// </summary>
    static void Refused(JsonNode res, string message)
    {
        Assert.Equal(1, (int)res["Code"]);
        Assert.Contains(message, (string)res["Message"]);
    }

    [Fact]
    public void UnitCategoriesCustomersAndSearch()
    {
        var code = Site.Unique("kh");
        var kh = Site.Unique("K");
        // The trailing spaces in hzflbh and hzflchina are deliberate: the assertions on the type 0
        // reply expect both values back trimmed.
        Site.Insert("hzfamx", new { hzcode = code, hzflbh = kh + "  ", hzflchina = "医院 ", beiz = "b" });
        Site.Insert("mchk_hz", new { yjbh = kh + "a", danwbh = kh + "01", dwmch = "A" + kh, zjm = "ZA", isjh = "是" });
        Site.Insert("mchk_hz", new { yjbh = kh + "b", danwbh = kh + "02", dwmch = "B" + kh, zjm = "ZB", isjh = "否" });
        // Only unit a gets an image row, so the bhurl "Y" query below returns only b, the unit
        // with no image.
        Site.Insert("dwimg", new { yjbh = kh + "a", tplx = "x", wzlj = "http://127.0.0.1:8080/uploadimg/" + kh + ".png" });

        var types = site.PostJson("Handler/DanWei.ashx", new { type = 0, hzcode = code });
        Ok(types);
        Assert.Equal(kh, (string)types["Data"][0]["hzflbh"]);
        Assert.Equal("医院", (string)types["Data"][0]["hzflchina"]);

        Assert.Equal(new[] { kh + "a", kh + "b" }, Values(site.PostJson("Handler/DanWei.ashx", new { type = 1, khflbh = kh, zjm = "" }), "yjbh"));
        Assert.Equal(new[] { kh + "b" }, Values(site.PostJson("Handler/DanWei.ashx", new { type = 1, khflbh = kh, zjm = "", bhurl = "Y" }), "yjbh"));
        // zjm is matched against the unit name here: "A"+kh is a's dwmch, so only a is found.
        Assert.Equal(new[] { kh + "a" }, Values(site.PostJson("Handler/DanWei.ashx", new { type = 1, khflbh = kh, zjm = "A" + kh }), "yjbh"));
        // only buying units (isjh 是) are found by text
        Assert.Equal(new[] { kh + "a" }, Values(site.PostJson("Handler/DanWei.ashx", new { type = 7, zjm = kh }), "yjbh"));
        Refused(site.PostJson("Handler/DanWei.ashx", new { type = 9 }), "unknown type");
    }

    [Fact]
    public void UnitLicenceImagesUploadStampAndDelete()
    {
        var yjbh = Site.Unique("Y");
        var zzbh = Site.Unique("Z");
        Site.Insert("mchk_hz", new { yjbh, danwbh = yjbh, dwmch = "单位" + yjbh, zjm = "DW" });
        Site.Insert("dwzzlx", new { zzid = zzbh, zzbh, zzname = "许可证" });
        Site.Insert("dwzzlx", new { zzid = zzbh + "e", zzbh = zzbh + "e", zzname = "执照" });
        var name = yjbh + ".png";
        var url = "http://127.0.0.1:8080/uploadimg/" + name;
        var fields = new { type = "UpLoadPic", dzyid = "u1", yjbh, bhurl = yjbh + "_s.png", rq = "2024-05-01", ontime = "09:00", tplx = zzbh, oldurl = "", wzlj = url, isEnd = "否" };

        // An upload with a .txt name is refused, and no file with that name is left in uploadimg.
        var bad = site.PostForm("Handler/DanWei.ashx", fields, yjbh + ".txt", new byte[] { 1, 2, 3 });
        Refused(bad, "图片格式不支持");
        Assert.False(File.Exists(Path.Combine(Site.Root, "uploadimg", yjbh + ".txt")));

        Ok(site.PostForm("Handler/DanWei.ashx", fields, name, Site.Png()));
        var file = Path.Combine(Site.Root, "uploadimg", name);
        Assert.True(File.Exists(file));
        // The row stores the tplx, wzlj and dzyid form fields as sent; is_sm/is_smwc then read
        // 是/否, matching the isEnd "否" in the form.
        Assert.Equal("1", Site.Scalar("SELECT COUNT(*) FROM dwimg WHERE yjbh=@p0 AND tplx=@p1 AND wzlj=@p2 AND dzyid='u1'", yjbh, zzbh, url));
        Assert.Equal("是/否", Site.Scalar("SELECT CONCAT(is_sm,'/',is_smwc) FROM mchk_hz WHERE yjbh=@p0", yjbh));

        // Type 2 lists every licence kind with ok 1 where this unit has an image of that kind and
        // 0 where it has none; zzbh+"e" was seeded without an image.
        var kinds = site.PostJson("Handler/DanWei.ashx", new { type = 2, yjbh })["Data"].AsArray();
        Assert.Equal(1, (int)kinds.Single(k => (string)k["zzbh"] == zzbh)["ok"]);
        Assert.Equal(0, (int)kinds.Single(k => (string)k["zzbh"] == zzbh + "e")["ok"]);
        Assert.Equal(new[] { url }, Values(site.PostJson("Handler/DanWei.ashx", new { type = 3, yjbh, zzbh }), "wzlj"));

        Stamped(site.PostJson("Handler/DanWei.ashx", new { type = 4, yjbh, zzbh, isYz = "Y" }), yjbh + "_s.png");

        Ok(site.PostJson("Handler/DanWei.ashx", new { type = 6, yjbh, wzlj = url }));
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM dwimg WHERE yjbh=@p0", yjbh));
        Assert.False(File.Exists(file));
        // The row is already gone, so the same delete now answers Code 1.
        Assert.Equal(1, (int)site.PostJson("Handler/DanWei.ashx", new { type = 6, yjbh, wzlj = url })["Code"]);
    }

    /// <summary>The stamp job answers the syPic/ URL of each image; the copy is there and the URL serves it.</summary>
    void Stamped(JsonNode res, string bhurl)
    {
        Ok(res);
        // Apart from Code, the stamp reply must carry Message "0" and exactly one Data entry.
        Assert.Equal("0", (string)res["Message"]);
        var path = (string)res["Data"].AsArray().Single()["path"];
        Assert.Equal("http://127.0.0.1:8080/syPic/" + bhurl, path);
        Assert.True(File.Exists(Path.Combine(Site.Root, "syPic", bhurl)));
        var got = site.Http.GetAsync(path).Result;
        Assert.Equal(200, (int)got.StatusCode);
        // 0x89 is the first byte of the PNG file signature, so the served copy is a PNG.
        Assert.Equal(0x89, got.Content.ReadAsByteArrayAsync().Result[0]);
        // The stamped copy is removed so syPic does not keep files from test runs.
        File.Delete(Path.Combine(Site.Root, "syPic", bhurl));
    }

    [Fact]
    public void GoodsCategoriesAndSearch()
    {
        var fl = Site.Unique("G");
        Site.Insert("hzfamx", new { hzcode = "sp_init", hzflbh = fl, hzflchina = "西药" });
        Site.Insert("spkfk", new { spid = fl + "a", spbh = fl + "01", spmch = "阿莫" + fl, zjm = "AM", beactive = "是", pizhwh = "H" + fl, shengccj = "甲厂" + fl });
        Site.Insert("spkfk", new { spid = fl + "b", spbh = fl + "02", spmch = "布洛" + fl, zjm = "BL", beactive = "是", pizhwh = "Z" + fl, shengccj = "乙厂" + fl });
        // Product c shares a's pizhwh and maker but is inactive (beactive 否), so every search
        // below must leave it out.
        Site.Insert("spkfk", new { spid = fl + "c", spbh = fl + "03", spmch = "停用" + fl, zjm = "TY", beactive = "否", pizhwh = "H" + fl, shengccj = "甲厂" + fl });
        Site.Insert("spimg", new { spid = fl + "a", tplx = "x", wzlj = "http://127.0.0.1:8080/uploadsp/" + fl + ".png" });

        Assert.Contains(fl, Values(site.PostJson("Handler/Goods.ashx", new { type = 0 }), "hzflbh"));
        // Type 1 lists the category's products in spid order, without inactive c.
        Assert.Equal(new[] { fl + "a", fl + "b" }, Values(site.PostJson("Handler/Goods.ashx", new { type = 1, hzflbh = fl }), "spid"));
        Assert.Equal(new[] { fl + "b" }, Values(site.PostJson("Handler/Goods.ashx", new { type = 1, hzflbh = fl, bhurl = "Y" }), "spid"));
        // zjm fl with Pzwh "H"+fl matches a and c; c is inactive, so only a remains.
        Assert.Equal(new[] { fl + "a" }, Values(site.PostJson("Handler/Goods.ashx", new { type = 2, zjm = fl, Pzwh = "H" + fl, sccj = "" }), "spid"));
        Assert.Equal(new[] { fl + "b" }, Values(site.PostJson("Handler/Goods.ashx", new { type = 2, zjm = "", Pzwh = "", sccj = "乙厂" + fl }), "spid"));
        // bhurl "Y" keeps only products without an image row; a has one (spimg above), so b is
        // left.
        Assert.Equal(new[] { fl + "b" }, Values(site.PostJson("Handler/Goods.ashx", new { type = 2, zjm = fl, Pzwh = "", sccj = "", bhurl = "Y" }), "spid"));
        Refused(site.PostJson("Handler/Goods.ashx", new { type = 9 }), "unknown type");
    }

    [Fact]
    public void GoodsLicenceImagesUploadStampAndDelete()
    {
        var spid = Site.Unique("S");
        var zzbh = Site.Unique("Z");
        Site.Insert("spkfk", new { spid, spbh = spid, spmch = "药" + spid, beactive = "是" });
        Site.Insert("spzzlx", new { zzid = zzbh, zzbh, zzname = "注册证" });
        var name = spid + ".png";
        var url = "http://127.0.0.1:8080/uploadsp/" + name;
        var fields = new { dzyid = "u1", spid, bhurl = spid + "_s.png", rq = "2024-05-01", ontime = "09:00", tplx = zzbh, oldurl = "", wzlj = url };

        // A .doc upload is refused and no spimg row is written.
        Refused(site.PostForm("Handler/Goods.ashx", fields, spid + ".doc", new byte[] { 1 }), "文件格式不支持");
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM spimg WHERE spid=@p0", spid));

        Ok(site.PostForm("Handler/Goods.ashx", fields, name, Site.Png()));
        var file = Path.Combine(Site.Root, "uploadsp", name);
        Assert.True(File.Exists(file));
        Assert.Equal("1", Site.Scalar("SELECT COUNT(*) FROM spimg WHERE spid=@p0 AND tplx=@p1 AND wzlj=@p2", spid, zzbh, url));

        var kinds = site.PostJson("Handler/Goods.ashx", new { type = 3, spid })["Data"].AsArray();
        Assert.Equal(1, (int)kinds.Single(k => (string)k["zzbh"] == zzbh)["ok"]);
        Assert.Equal(new[] { url }, Values(site.PostJson("Handler/Goods.ashx", new { type = 4, spid, tplx = zzbh }), "wzlj"));

        Stamped(site.PostJson("Handler/Goods.ashx", new { type = 5, spid, zzbh, isyz = "Y" }), spid + "_s.png");

        Ok(site.PostJson("Handler/Goods.ashx", new { type = 6, spid, wzlj = url }));
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM spimg WHERE spid=@p0", spid));
        Assert.False(File.Exists(file));
        // Unlike DanWei, a repeated goods delete reports Data false rather than a refusal.
        Assert.False((bool)site.PostJson("Handler/Goods.ashx", new { type = 6, spid, wzlj = url })["Data"]);
    }

    JsonNode ZiZhi(object fields) => site.PostForm("Handler/ZiZhi.ashx", fields);

    [Fact]
    public void QualificationCategoriesOfTheFourKinds()
    {
        // The four names come back in this order; their positions 0 to 3 are the zzType values
        // used below.
        Assert.Equal(new JsonArray("单位首营", "商品首营", "供应商首营", "其他资料").ToJsonString(), ZiZhi(new { type = "GetAllZiZhi" })["Data"].ToJsonString());
        Refused(ZiZhi(new { type = "7" }), "unknown type");
        Refused(ZiZhi(new { type = "AddZiZhi", zzType = "9", zzbh = "x", zzname = "x" }), "传入类型错误");

        // kind -> (table, table whose rows block a delete, how such a row is seeded)
        var kinds = new (int kind, string table, Action<string, string> use)[]
        {
            (0, "spzzlx", (id, bh) => Site.Insert("spimg", new { spid = "s", tplx = bh })),
            (1, "dwzzlx", (id, bh) => Site.Insert("dwimg", new { yjbh = "y", tplx = bh })),
            (2, "dwzzlx", (id, bh) => Site.Insert("dwimg", new { yjbh = "y", tplx = bh })),
            (3, "T_OtherFileType", (id, bh) => Site.Insert("T_OtherFile", new { FileName = Site.Unique("f"), Flbh = id })),
        };
        foreach (var (kind, table, use) in kinds)
        {
            var zzbh = Site.Unique("Q");
            Ok(ZiZhi(new { type = "AddZiZhi", zzType = kind, zzbh, zzname = "旧名" }));
            // A second add with the same zzbh is refused and leaves one row, as the count below
            // checks.
            Refused(ZiZhi(new { type = "AddZiZhi", zzType = kind, zzbh, zzname = "重复" }), "已存在");
            Assert.Equal("1", Site.Scalar("SELECT COUNT(*) FROM " + table + " WHERE zzbh=@p0", zzbh));
            var row = ZiZhi(new { type = "GetZiZhi", zzType = kind })["Data"].AsArray().Single(r => (string)r["zzbh"] == zzbh);
            // zzid is assigned by the handler, so it is read back from GetZiZhi before the update
            // and delete.
            var zzid = (string)row["zzid"];

            Ok(ZiZhi(new { type = "UpdateZiZhi", zzType = kind, zzid, zzname = "新名" }));
            Assert.Equal("新名", Site.Scalar("SELECT zzname FROM " + table + " WHERE zzid=@p0 AND zzbh=@p1", zzid, zzbh));

            use(zzid, zzbh);
            // With a referencing row present, the delete is refused with 存在图片.
            Refused(ZiZhi(new { type = "DelectZiZhi", zzType = kind, zzid, zzbh }), "存在图片");
            // Clears referencing rows in all three tables whatever the kind, so the next delete
            // succeeds.
            Site.Exec("DELETE FROM spimg WHERE tplx=@p0; DELETE FROM dwimg WHERE tplx=@p0; DELETE FROM T_OtherFile WHERE Flbh=@p1", zzbh, zzid);
            Ok(ZiZhi(new { type = "DelectZiZhi", zzType = kind, zzid, zzbh }));
            Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM " + table + " WHERE zzid=@p0", zzid));
        }
    }

    [Fact]
    public void OtherFilesTypesUploadListAndDelete()
    {
        var flbh = Site.Unique("T");
        var user = Site.Unique("U");
        Site.Insert("T_OtherFileType", new { zzid = flbh, zzbh = flbh, zzname = "合同" });
        Site.Insert("cb_User", new { dzyid = user, dzyname = "张三" });
        // Type 2 puts a "全部文件" entry first with an empty zzid, ahead of the real categories.
        var types = site.PostJson("Handler/OtherFiles.ashx", new { Type = 2 })["Data"].AsArray();
        Assert.Equal("全部文件", (string)types[0]["zzname"]);
        Assert.Equal("", (string)types[0]["zzid"]);
        Assert.Contains(types, t => (string)t["zzid"] == flbh);

        // ASCII names: HttpClient sends others RFC 2047-encoded, which no browser does
        var names = new[] { Site.Unique("ht") + ".txt", Site.Unique("xy") + ".pdf" };
        foreach (var n in names)
            Ok(site.PostForm("Handler/OtherFiles.ashx", new { FileName = n, RiQi = "2024-05-01", OnTime = "09:00", FilePath = "http://127.0.0.1:8080/OtherFiles/" + n, Dzyid = user, Flbh = flbh }, n, new byte[] { 7 }));
        Assert.All(names, n => Assert.True(File.Exists(Path.Combine(Site.Root, "OtherFiles", n))));
        // a file picked with its folder (a folder upload names it "folder/name") lands in OtherFiles
        var inFolder = Site.Unique("wj") + ".txt";
        // This upload goes to category flbh+"d", so the count of 2 below and the delete by id
        // leave it out.
        Ok(site.PostForm("Handler/OtherFiles.ashx", new { FileName = inFolder, Dzyid = user, Flbh = flbh + "d" }, "docs/" + inFolder, new byte[] { 9 }));
        Assert.True(File.Exists(Path.Combine(Site.Root, "OtherFiles", inFolder)));
        // A name already stored is refused with 存在相同名称 and the count stays at 2.
        Refused(site.PostForm("Handler/OtherFiles.ashx", new { FileName = names[0], Dzyid = user, Flbh = flbh }, names[0], new byte[] { 8 }), "存在相同名称");
        Assert.Equal("2", Site.Scalar("SELECT COUNT(*) FROM T_OtherFile WHERE Flbh=@p0", flbh));

        // A leading part of the first name plus its category finds only that file, joined to the
        // uploader's dzyname.
        var found = site.PostJson("Handler/OtherFiles.ashx", new { Type = 0, FileName = names[0].Substring(0, 9), Flbh = flbh })["Data"].AsArray();
        Assert.Equal(names[0], (string)found.Single()["FileName"]);
        Assert.Equal("张三", (string)found.Single()["dzyname"]);
        // Empty FileName and Flbh list every file; the two ids are picked out by name.
        var all = site.PostJson("Handler/OtherFiles.ashx", new { Type = 0, FileName = "", Flbh = "" })["Data"].AsArray();
        var ids = all.Where(r => names.Contains((string)r["FileName"])).Select(r => (int)r["Id"]).ToArray();
        Assert.Equal(2, ids.Length);

        // a name that is not one of the deleted rows' files is left alone
        Ok(site.PostJson("Handler/OtherFiles.ashx", new { Type = 1, IdArr = ids, NameArr = names.Append(inFolder) }));
        Assert.True(File.Exists(Path.Combine(Site.Root, "OtherFiles", inFolder)));
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM T_OtherFile WHERE Flbh=@p0", flbh));
        Assert.All(names, n => Assert.False(File.Exists(Path.Combine(Site.Root, "OtherFiles", n))));
        // The rows behind these ids are gone, so repeating the delete is refused with 操作失败.
        Refused(site.PostJson("Handler/OtherFiles.ashx", new { Type = 1, IdArr = ids, NameArr = names }), "操作失败");
    }
}
