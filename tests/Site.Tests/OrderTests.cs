/*
 * Drives the invoice, image-list, auto-print and zip handlers of a running site over HTTP, then
 * checks their JSON answers and the rows and files they leave behind. Seed writes a unit, two
 * goods, a purchase order and a sales order under keys from Site.Unique. SeedImages adds image
 * files under upload and the rows that point at them. Data, Code and Col read fields out of a
 * handler's answer, while Rows and Has look straight at the database and the site's folders to
 * confirm side effects. Zip and Entries call the zip endpoint, download the archive it names and
 * check the PNG width of every entry.
 */
using System.IO.Compression;
using System.Net;
using System.Text.Json.Nodes;

namespace Site.Tests;

public class OrderTests
{
    const string Inv = "Handler/Invoice.ashx", All = "Handler/GetAllTypePic.ashx", Print = "Handler/AutoPrint.ashx";
    /// <summary>
    /// Ip is the prefix expected on every URL the handlers return; Base adds upload/ and is the
    /// form stored in the wzjl and wzlj columns.
    /// </summary>
    const string Ip = "http://127.0.0.1:8080/", Base = Ip + "upload/";
    /// <summary>
    /// Reads the value of the add element whose key attribute is "key" in the site's web.config, so
    /// the zip tests send the key the site is configured with; First throws if there is no such
    /// entry, which makes the type initialiser fail for every test in the class.
    /// </summary>
    static readonly string Key = System.Xml.Linq.XDocument.Load(Path.Combine(Site.Root, "web.config")).Descendants("add")
        .First(e => (string)e.Attribute("key") == "key").Attribute("value")!.Value;
    /// <summary>
    /// xUnit builds a new class instance per test, so each test has its own Site helper.
    /// </summary>
    readonly Site s = new();

    // a unit (zjm = Dw), two goods, a purchase order (lines 1, 2) and a sales order of the same goods and batches (line 3 returned)
    record Order(string Dw, string Sp1, string Sp2, string Jh, string Xs, string P1, string P2)
    {
        /// <summary>
        /// Builds an image file name from the sales order number; for example, N("zj1") gives Xs +
        /// "zj1.png", so all images of one seeded order share its prefix.
        /// </summary>
        public string N(string n) => Xs + n + ".png";
    }

    static Order Seed()
    {
        // Each value comes from Site.Unique with its own prefix, so these rows don't meet rows
        // seeded by other tests.
        var o = new Order(Site.Unique("DW"), Site.Unique("SP"), Site.Unique("SP"), Site.Unique("JH"), Site.Unique("XS"), Site.Unique("P"), Site.Unique("P"));
        Site.Insert("mchk", new { dwbh = o.Dw, dwmch = "单位" + o.Dw, zjm = o.Dw });
        Site.Insert("spkfk", new { spid = o.Sp1, spmch = "阿莫西林" + o.Sp1, zjm = "AMXL" + o.Sp1, shengccj = "华北" + o.Sp1 });
        Site.Insert("spkfk", new { spid = o.Sp2, spmch = "布洛芬" + o.Sp2, zjm = "BLF" + o.Sp2, shengccj = "史克" + o.Sp2 });
        // The purchase order falls inside the month used by
        // FindsPurchaseOrdersLinesAndInvoiceNumbers and outside the following month.
        Site.Insert("jh_rkhz", new { djbh = o.Jh, rq = "2024-03-05", dwbh = o.Dw });
        Site.Insert("jh_rkmx", new { djbh = o.Jh, dj_sn = 1, spid = o.Sp1, pihao = o.P1, pihao2 = o.P1, fapiaohao = "F" + o.Jh, is_th = "否" });
        Site.Insert("jh_rkmx", new { djbh = o.Jh, dj_sn = 2, spid = o.Sp2, pihao = o.P2, pihao2 = o.P2, fapiaohao = "G" + o.Jh, is_th = "否" });
        Site.Insert("pf_ckhz", new { djbh = o.Xs, rq = "2024-03-06", dwbh = o.Dw });
        Site.Insert("pf_ckmx", new { djbh = o.Xs, dj_sn = 1, spid = o.Sp1, pihao = o.P1, pihao2 = o.P1, is_th = "否" });
        Site.Insert("pf_ckmx", new { djbh = o.Xs, dj_sn = 2, spid = o.Sp2, pihao = o.P2, pihao2 = o.P2, is_th = "否" });
        Site.Insert("pf_ckmx", new { djbh = o.Xs, dj_sn = 3, spid = o.Sp2, pihao = o.P1, pihao2 = o.P1, is_th = "是" });
        return o;
    }

    // line 1: reports zj1 (older), zj2 and an invoice; line 2: a delivery note of the purchase order
    static Order SeedImages()
    {
        var o = Seed();
        Directory.CreateDirectory(Path.Combine(Site.Root, "upload"));
        // Each row inserted below has a real file behind it, so handlers that copy or stamp an
        // image find it in upload.
        foreach (var n in new[] { "zj1", "zj2", "fp", "sh" }) File.WriteAllBytes(Path.Combine(Site.Root, "upload", o.N(n)), Site.Png());
        // ontime "1" and "2" order the two reports; the Type 3 list returns zj2 before zj1.
        Site.Insert("sphwimg", new { spid = o.Sp1, spph = o.P1, phurl = o.N("zj1"), wzlj = Base + o.N("zj1"), ontime = "1" });
        Site.Insert("sphwimg", new { spid = o.Sp1, spph = o.P1, phurl = o.N("zj2"), wzlj = Base + o.N("zj2"), ontime = "2" });
        // This table names its link column wzjl, while sphwimg uses wzlj; answers keep the column
        // name of their table.
        Site.Insert("fapiaoimg", new { djbh = o.Jh, dj_sn = 1, spid = o.Sp1, pihao = o.P1, phurl = o.N("fp"), wzjl = Base + o.N("fp"), ontime = "3" });
        Site.Insert("T_Shtximg", new { djbh = o.Jh, dj_sn = 2, spid = o.Sp2, pihao = o.P2, phurl = o.N("sh"), wzjl = Base + o.N("sh"), ontime = "4" });
        return o;
    }

    /// <summary>
    /// Data returns the answer's Data member; Code reads the status, which is 0 on success and 1 on
    /// refusal in these tests.
    /// </summary>
    JsonNode Data(string path, object body) => s.PostJson(path, body)["Data"]!;
    int Code(string path, object body) => (int)s.PostJson(path, body)["Code"]!;
    /// <summary>
    /// Keeps the order of the answer, so assertions on Col also check row order.
    /// </summary>
    static string[] Col(JsonNode data, string name) => data.AsArray().Select(r => (string)r![name]!).ToArray();
    static int Rows(string table, string where, params object[] args) => int.Parse(Site.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where, args)!);
    static bool Has(string folder, string name) => File.Exists(Path.Combine(Site.Root, folder, name));

    [Fact]
    public void FindsPurchaseOrdersLinesAndInvoiceNumbers()
    {
        var o = Seed();
        // A partial order number, the first six characters, still finds the order.
        Assert.Equal(new[] { o.Jh }, Col(Data(Inv, new { Type = 0, Dwmch = o.Dw, Djbh = o.Jh.Substring(0, 6), StartTime = "2024-03-01", EndTime = "2024-03-31" }), "djbh"));
        // The same unit with a range in a later month excludes the order.
        Assert.Empty(Data(Inv, new { Type = 0, Dwmch = o.Dw, Djbh = "", StartTime = "2024-04-01", EndTime = "2024-04-30" }).AsArray());
        Assert.Equal(new[] { o.Jh }, Col(Data(Inv, new { Type = 6, Zjm = "BLF" + o.Sp2, Pihao = o.P2, FaPiaoHao = "G" + o.Jh }), "djbh"));
        Assert.Empty(Data(Inv, new { Type = 6, Zjm = "BLF" + o.Sp2, Pihao = o.P2, FaPiaoHao = "F" + o.Jh }).AsArray());
        // Type 7 lists the order's invoice numbers; Order() makes the check independent of row
        // order.
        Assert.Equal(new[] { "F" + o.Jh, "G" + o.Jh }, Col(Data(Inv, new { Type = 7, Djbh = o.Jh }), "fapiaohao").Order());
        // Type 1 has no query on this handler and is answered with the unknown type message.
        Assert.Equal("unknown type", (string)s.PostJson(Inv, new { Type = 1 })["Message"]!);
    }

    [Fact]
    public void UploadsStampsAndDeletesOneInvoiceForSeveralLines()
    {
        var o = Seed();
        var name = o.N("up");
        var wzjl = Base + name;
        // One file is uploaded for two lines by giving comma-separated dj_sn, spid and pihao lists
        // of equal length; flbh "2" puts the rows in fapiaoimg.
        var up = s.PostForm(Inv, new { djbh = o.Jh, dj_sn = "1,2", spid = o.Sp1 + "," + o.Sp2, pihao = o.P1 + "," + o.P2, wzjl, phurl = name, flbh = "2" }, name, Site.Png());
        Assert.Equal(0, (int)up["Code"]!);
        // There is one row per listed line, and both rows share the single file's wzjl.
        Assert.Equal(1, Rows("fapiaoimg", "djbh=@p0 AND dj_sn=1 AND spid=@p1 AND pihao=@p2 AND wzjl=@p3", o.Jh, o.Sp1, o.P1, wzjl));
        Assert.Equal(1, Rows("fapiaoimg", "djbh=@p0 AND dj_sn=2 AND spid=@p1 AND pihao=@p2", o.Jh, o.Sp2, o.P2));
        Assert.True(Has("upload", name));
        // A .txt upload is refused with Code 1 and adds no row, so the count stays at 2.
        Assert.Equal(1, (int)s.PostForm(Inv, new { djbh = o.Jh, dj_sn = "1", spid = o.Sp1, flbh = "2" }, o.Jh + ".txt", new byte[] { 1 })["Code"]!);
        Assert.Equal(2, Rows("fapiaoimg", "djbh=@p0", o.Jh));

        // Type 3 returns the wzjl of each line in DjsnArr, in that order.
        Assert.Equal(new[] { wzjl, wzjl }, Col(Data(Inv, new { Type = 3, Djbh = o.Jh, DjsnArr = new[] { 1, 2 } }), "wzjl"));
        // With IsYz "Y", Type 4 copies the image into fpPic and returns the URL of the copy there.
        Assert.Equal(new[] { Ip + "fpPic/" + name }, Col(Data(Inv, new { Type = 4, Djbh = o.Jh, DjsnArr = new[] { 1 }, IsYz = "Y" }), "path"));
        Assert.True(Has("fpPic", name));

        // Type 5 deletes only the rows of the listed goods; the file in upload stays while another
        // row still points at it.
        Assert.Equal(0, Code(Inv, new { Type = 5, Djbh = o.Jh, SpidArr = new[] { o.Sp1 }, Wzjl = wzjl, Flbh = "2" }));
        Assert.Equal(1, Rows("fapiaoimg", "djbh=@p0", o.Jh));
        Assert.True(Has("upload", name));
        // Once the last row with this wzjl is deleted, the file in upload goes too.
        Assert.Equal(0, Code(Inv, new { Type = 5, Djbh = o.Jh, SpidArr = new[] { o.Sp2 }, Wzjl = wzjl, Flbh = "2" }));
        Assert.Equal(0, Rows("fapiaoimg", "djbh=@p0", o.Jh));
        Assert.False(Has("upload", name));
    }

    [Fact]
    public void UploadsAndDeletesDeliveryNotes()
    {
        var o = Seed();
        var name = o.N("up");
        var wzjl = Base + name;
        // flbh "1" sends the same two-line upload to T_Shtximg instead of fapiaoimg.
        Assert.Equal(0, (int)s.PostForm(Inv, new { djbh = o.Jh, dj_sn = "1,2", spid = o.Sp1 + "," + o.Sp2, pihao = o.P1 + "," + o.P2, wzjl, phurl = name, flbh = "1" }, name, Site.Png())["Code"]!);
        Assert.Equal(2, Rows("T_Shtximg", "djbh=@p0 AND wzjl=@p1 AND flbh='1'", o.Jh, wzjl));
        Assert.Equal(0, Rows("fapiaoimg", "djbh=@p0", o.Jh));
        // another scan under a name already taken, or a file that is no image, is refused
        Assert.Equal(1, (int)s.PostForm(Inv, new { djbh = o.Jh, dj_sn = "1", spid = o.Sp1, pihao = o.P1, wzjl, phurl = name, flbh = "1" }, name, Site.Png(30, 30))["Code"]!);
        // The refused upload left the earlier file's bytes unchanged.
        Assert.Equal(Site.Png(), File.ReadAllBytes(Path.Combine(Site.Root, "upload", name)));
        // A non-image is refused and never written to upload.
        Assert.Equal(1, (int)s.PostForm(Inv, new { djbh = o.Jh, dj_sn = "1", spid = o.Sp1, flbh = "1" }, o.Xs + ".txt", new byte[] { 1 })["Code"]!);
        Assert.False(Has("upload", o.Xs + ".txt"));
        Assert.Equal(2, Rows("T_Shtximg", "djbh=@p0", o.Jh));
        // Without SpidArr, Type 5 removes both delivery-note rows of the order with this wzjl and
        // then the file.
        Assert.Equal(0, Code(Inv, new { Type = 5, Djbh = o.Jh, Wzjl = wzjl, Flbh = "1" }));
        Assert.Equal(0, Rows("T_Shtximg", "djbh=@p0", o.Jh));
        Assert.False(Has("upload", name));
    }

    [Fact]
    public void FindsSalesOrdersGoodsBatchesAndLines()
    {
        var o = Seed();
        // Empty date bounds still return the order when it is looked up by number.
        Assert.Equal(new[] { o.Xs }, Col(Data(All, new { Type = 4, Djbh = o.Xs, Ksrq = "", Jsrq = "" }), "djbh"));
        // The unit's code (its zjm) also matches, with both bounds set to the sales order's day.
        Assert.Equal(new[] { o.Xs }, Col(Data(All, new { Type = 4, Djbh = o.Dw, Ksrq = "2024-03-06", Jsrq = "2024-03-06" }), "djbh"));
        // A start date after the order excludes it, even though the end date is empty.
        Assert.Empty(Data(All, new { Type = 4, Djbh = o.Dw, Ksrq = "2024-03-07", Jsrq = "" }).AsArray());
        // Type 5 finds goods by batch, part of the maker's name and zjm.
        Assert.Equal(new[] { o.Sp2 }, Col(Data(All, new { Type = 5, Pihao = o.P2, Shengccj = "史克", Zjm = "BLF" + o.Sp2 }), "spid"));
        Assert.Empty(Data(All, new { Type = 5, Pihao = o.P1, Shengccj = "史克", Zjm = o.Sp2 }).AsArray());
        Assert.Equal(new[] { o.Sp1, o.Sp2 }, Col(Data(All, new { Type = 0, Djbh = o.Xs, Pihao = "" }), "spid"));
        var lines = Data(All, new { Type = 0, Djbh = "", Pihao = "", Shengccj = "华北", Zjm = "阿莫西林" + o.Sp1 });
        // ToString accepts dj_sn whether the answer gives it as a number or as a string.
        Assert.Equal(new[] { "1" }, lines.AsArray().Select(r => r!["dj_sn"]!.ToString()));
        Assert.Equal("unknown type", (string)s.PostJson(All, new { Type = 6 })["Message"]!);
    }

    [Fact]
    public void ShowsCountsStampedUrlsAndPathsOfSalesLineImages()
    {
        var o = SeedImages();
        JsonNode Ask(int type, int flbh = 0) => Data(All, new { Type = type, DjbhArr = new[] { o.Xs, o.Xs }, SpidArr = new[] { o.Sp1, o.Sp2 }, PiciArr = new[] { o.P1, o.P2 },
            PihaoArr = new[] { o.P1, o.P2 }, FlbhList = new[] { 0, 1, 2 }, IsYz = "Y", Flbh = flbh });
        int[] Counts(JsonNode d, string kind) => d[kind]!.AsArray().Select(x => (int)x!["Count"]!).ToArray();

        var hz = Ask(1);
        Assert.Equal(new[] { 2, 0 }, Counts(hz, "Zjbg"));
        Assert.Equal(new[] { 1, 0 }, Counts(hz, "FaPiao"));
        Assert.Equal(new[] { 0, 1 }, Counts(hz, "SuiHuo"));

        var im = Ask(2);
        // Type 2 returns stamped copies under zjbgPic, fpPic and shtxPic, each under its table's
        // link column name.
        Assert.Equal(new[] { Ip + "zjbgPic/" + o.N("zj1"), Ip + "zjbgPic/" + o.N("zj2") }, Col(im["Zjbg"]![0]!["Source"]!, "wzlj"));
        Assert.Equal(new[] { Ip + "fpPic/" + o.N("fp") }, Col(im["FaPiao"]![0]!["Source"]!, "wzjl"));
        Assert.Equal(new[] { Ip + "shtxPic/" + o.N("sh") }, Col(im["SuiHuo"]![1]!["Source"]!, "wzjl"));
        Assert.True(Has("zjbgPic", o.N("zj2")) && Has("fpPic", o.N("fp")) && Has("shtxPic", o.N("sh")));

        // Type 3 returns upload URLs per kind: Flbh 0 gives reports with the later ontime first, 1
        // gives delivery notes and 2 gives invoices.
        Assert.Equal(new[] { Base + o.N("zj2"), Base + o.N("zj1") }, Col(Ask(3, 0), "Url"));
        Assert.Equal(new[] { Base + o.N("sh") }, Col(Ask(3, 1), "Url"));
        Assert.Equal(new[] { Base + o.N("fp") }, Col(Ask(3, 2), "Url"));
    }

    [Fact]
    public void AutoPrintGivesStampedImagesAndMarksTheOrderPrinted()
    {
        var o = SeedImages();
        // Here ImgTypes 0 and 1 give reports and invoices, and 2 gives delivery notes, which is
        // not the Flbh numbering of the Type 3 query above.
        var rows = Data(Print, new { Type = 1, Djbh = o.Xs, ImgTypes = new[] { 0, 1 }, IsYz = "Y" });
        Assert.Equal(new[] { "zjbgPic/" + o.N("zj1"), "zjbgPic/" + o.N("zj2"), "fpPic/" + o.N("fp") }.Select(u => Ip + u), Col(rows, "wzlj"));
        Assert.All(rows.AsArray(), r => Assert.Equal(("阿莫西林" + o.Sp1, "华北" + o.Sp1, "单位" + o.Dw, o.P1),
            ((string)r!["spmch"]!, (string)r["shengccj"]!, (string)r["dwmch"]!, (string)r["spbh"]!)));
        // IsYz "N" still answers with a shtxPic URL, and the file exists there.
        Assert.Equal(new[] { Ip + "shtxPic/" + o.N("sh") }, Col(Data(Print, new { Type = 1, Djbh = o.Xs, ImgTypes = new[] { 2 }, IsYz = "N" }), "wzlj"));
        Assert.True(Has("shtxPic", o.N("sh")));

        // Type 2 sets iswc of the sales order; an order number that doesn't exist gets Code 1.
        Assert.Equal(0, Code(Print, new { Type = 2, Djbh = o.Xs }));
        Assert.Equal("完", Site.Scalar("SELECT iswc FROM pf_ckhz WHERE djbh=@p0", o.Xs));
        Assert.Equal(1, Code(Print, new { Type = 2, Djbh = Site.Unique("none") }));
    }

    JsonNode Zip(string kind, object body)
    {
        // The body is raw JSON text with the kind in the query string; the answer is URL-decoded
        // before parsing. .Result blocks, so concurrent calls need Task.Run.
        var res = s.Http.PostAsync("Handler/GetImage.ashx?type=" + kind, new StringContent(System.Text.Json.JsonSerializer.Serialize(body))).Result;
        return JsonNode.Parse(WebUtility.UrlDecode(res.Content.ReadAsStringAsync().Result))!;
    }

    // entry names of the zip the answer points to; each entry is a PNG of the given width
    string[] Entries(JsonNode answer, int width)
    {
        Assert.Equal(0, (int)answer["Code"]!);
        // On success, Message holds the URL the zip is downloaded from.
        var zip = new ZipArchive(new MemoryStream(s.Http.GetByteArrayAsync((string)answer["Message"]!).Result));
        foreach (var e in zip.Entries)
        {
            // The first 24 bytes cover the PNG signature and the IHDR header, and bytes 16 to 19
            // hold the width big-endian; for example, 00 00 03 3D gives 3 × 256 + 61 = 829.
            var head = new byte[24];
            e.Open().ReadExactly(head);
            Assert.Equal(width, head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19]);
        }
        // Names are sorted, so comparisons ignore the order of entries in the archive.
        return zip.Entries.Select(e => e.Name).Order().ToArray();
    }

    [Fact]
    public void ZipApiPacksStampedImagesOnlyForTheRightKey()
    {
        var o = SeedImages();
        // An spimg row for Sp2 gives the spsy kind an image to pack.
        Site.Insert("spimg", new { spid = o.Sp2, bhurl = o.N("sh"), wzlj = Base + o.N("sh"), tplx = "01" });
        // one and two select images by goods and batch instead of by order number.
        var one = new { Key, SpidArr = new[] { o.Sp1 }, PihaoArr = new[] { o.P1 }, Isyz = true };
        var two = new { Key, SpidArr = new[] { o.Sp2 }, PihaoArr = new[] { o.P2 }, Isyz = true };
        // Expected entry widths are 829 for zjbg and spsy and 40 for fp and shtx.
        Assert.Equal(new[] { o.N("zj1"), o.N("zj2") }, Entries(Zip("zjbg", new { Key, Djbh = o.Xs, Isyz = true }), 829));
        Assert.Equal(new[] { o.N("fp") }, Entries(Zip("fp", new { Key, Djbh = o.Xs }), 40));
        Assert.Equal(new[] { o.N("sh") }, Entries(Zip("shtx", new { Key, Djbh = o.Xs }), 40));
        Assert.Equal(new[] { o.N("zj1"), o.N("zj2") }, Entries(Zip("zjbg", one), 829));
        Assert.Equal(new[] { o.N("fp") }, Entries(Zip("fp", one), 40));
        Assert.Equal(new[] { o.N("sh") }, Entries(Zip("shtx", two), 40));
        Assert.Equal(new[] { o.N("sh") }, Entries(Zip("spsy", two), 829));

        // A wrong key gets Code 1 and the refusal message.
        var refused = Zip("zjbg", new { Key = Key + "x", Djbh = o.Xs });
        Assert.Equal((1, "密钥错误，拒绝访问"), ((int)refused["Code"]!, (string)refused["Message"]!));
        // An unknown order gets the no-images message.
        Assert.Equal("没有找到图片", (string)Zip("fp", new { Key, Djbh = Site.Unique("none") })["Message"]!);
        var folder = Path.Combine(Site.Root, "ZipFolder");
        // delete with a wrong key is refused and leaves the zips made above; with the right key,
        // ZipFolder ends up empty.
        Assert.Equal(1, (int)Zip("delete", new { Key = "x" })["Code"]!);
        Assert.NotEmpty(Directory.GetFiles(folder));
        Assert.Equal(0, (int)Zip("delete", new { Key })["Code"]!);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void ZipsAskedForAtOnceHoldEachTheirOwnImages()
    {
        // Each of two orders gets six report images whose names carry its own prefix.
        var orders = new[] { Seed(), Seed() };
        var names = orders.Select(o => Enumerable.Range(0, 6).Select(i => o.N("m" + i)).ToArray()).ToArray();
        Directory.CreateDirectory(Path.Combine(Site.Root, "upload"));
        for (int k = 0; k < 2; k++)
            foreach (var n in names[k])
            {
                File.WriteAllBytes(Path.Combine(Site.Root, "upload", n), Site.Png());
                Site.Insert("sphwimg", new { spid = orders[k].Sp1, spph = orders[k].P1, phurl = n, wzlj = Base + n });
            }
        // Both zip requests run at once, and each archive must hold exactly its own order's six
        // names.
        var asked = orders.Select(o => Task.Run(() => Zip("zjbg", new { Key, Djbh = o.Xs, Isyz = true }))).ToArray();
        for (int k = 0; k < 2; k++)
            Assert.Equal(names[k], Entries(asked[k].Result, 829));
    }

    [Fact]
    public void RestartedSiteRemovesZipsOverADayOld()
    {
        var folder = Path.Combine(Site.Root, "ZipFolder");
        Directory.CreateDirectory(folder);
        // Both files are written now, so only the timestamp in the name tells their age apart: one
        // is just over a day old and the other is 23 hours old.
        string Put(DateTime t) { var f = Path.Combine(folder, "商品发票_" + t.ToString("yyyyMMddHHmmssfff") + ".zip"); File.WriteAllBytes(f, new byte[] { 1 }); return f; }
        var old = Put(DateTime.Now.AddDays(-1).AddMinutes(-5));
        var fresh = Put(DateTime.Now.AddHours(-23));
        File.SetLastWriteTimeUtc(Path.Combine(Site.Root, "Global.asax"), DateTime.UtcNow);   // restarts the application
        // Login.aspx is requested once a second, for up to 60 tries, to start the restarted
        // application and give its cleanup time to run.
        for (int i = 0; i < 60 && File.Exists(old); i++)
        {
            s.Get("Login.aspx");
            Thread.Sleep(1000);
        }
        // Only the zip named more than a day old is removed; the fresh one is deleted here by the
        // test itself.
        Assert.False(File.Exists(old));
        Assert.True(File.Exists(fresh));
        File.Delete(fresh);
    }
}
