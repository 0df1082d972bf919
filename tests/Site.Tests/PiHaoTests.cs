/*
 * Exercises the batch-report handler PiHao.ashx and the seal upload YinZhang.ashx through the Site
 * helper's HTTP client, checking answers and the rows, flags and files they leave. Make seeds a
 * unit, two goods, a purchase order with two lines and a returned line, and two stock batches.
 * Upload posts a scan as a form with the fields the handler stores in sphwimg. Rows asserts Code 0
 * before handing back the Data array. Pixel decodes a PNG far enough to read one pixel, so tests
 * can check where a stamp was drawn.
 */
using System.IO.Compression;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;

namespace Site.Tests;

/// <summary>Quality reports by purchase batch (PiHao.ashx), upload history and the seal upload (YinZhang.ashx).</summary>
public class PiHaoTests
{
    const string H = "Handler/PiHao.ashx";
    readonly Site site = new();

    /// <summary>A unit; its purchase order: G1 batch B1, G2 batch B2, a returned G2 line; G1 in stock as B1 and B2 + "g".</summary>
    record Seed(string Dw, string Djbh, string G1, string G2, string B1, string B2, string Name);

    static Seed Make()
    {
        // Name gets a unique suffix as well, so a search by name finds only this seed's goods.
        var s = new Seed(Site.Unique("PD"), Site.Unique("PJ"), Site.Unique("PG"), Site.Unique("PG"), Site.Unique("B"), Site.Unique("B"), Site.Unique("药"));
        // zjm is Dw in lower case, which lets type 0 find the unit by lower-case text.
        Site.Insert("mchk", new { dwbh = s.Dw, dwmch = "单位" + s.Dw, zjm = s.Dw.ToLower() });
        // The summary's is_sc starts at 0; types 10 and 11 change it.
        Site.Insert("jh_rkhz", new { djbh = s.Djbh, rq = "2031-03-05", dwbh = s.Dw, is_sc = 0 });
        // Both goods start with is_sm and is_smwc at "否"; an upload sets them to "是" and a delete
        // resets them.
        foreach (var (spid, spmch) in new[] { (s.G1, s.Name), (s.G2, "别" + s.G2) })
            Site.Insert("spkfk", new { spid, spbh = spid, spmch, zjm = "z" + spid, shengccj = "厂", is_sm = "否", is_smwc = "否" });
        Site.Insert("jh_rkmx", new { djbh = s.Djbh, dj_sn = 1, rq = "2031-03-05", spid = s.G1, pihao = s.B1, pihao2 = s.B1, is_sc = 0, is_th = "否" });
        Site.Insert("jh_rkmx", new { djbh = s.Djbh, dj_sn = 2, rq = "2031-03-05", spid = s.G2, pihao = s.B2, pihao2 = s.B2, is_sc = 0, is_th = "否" });
        // The returned line has batch "R" + B2, no pihao2 and no is_sc.
        Site.Insert("jh_rkmx", new { djbh = s.Djbh, dj_sn = 3, rq = "2031-03-05", spid = s.G2, pihao = "R" + s.B2, is_th = "是" });
        // G1 is in stock in two batches, each with Dw as its source unit, so type 1 lists two
        // batches with a unit name.
        Site.Insert("sphwph", new { spid = s.G1, pihao = s.B1, pihao2 = s.B1, refdwbh = s.Dw, rq = "2031-03-05" });
        Site.Insert("sphwph", new { spid = s.G1, pihao = s.B2 + "g", pihao2 = s.B2 + "g", refdwbh = s.Dw, rq = "2031-03-06" });
        return s;
    }

    JsonNode Post(object body) => site.PostJson(H, body);

    static JsonNode[] Rows(JsonNode res)
    {
        // The JSON text becomes the failure message, so a non-zero Code shows the handler's whole
        // answer.
        Assert.True((int)res["Code"] == 0, res.ToJsonString());
        return res["Data"].AsArray().ToArray();
    }

    /// <summary>Uploads a report image for goods/batch; its stamped copy is named "z" + the file name.</summary>
    JsonNode Upload(string spid, string spph, string name, byte[] scan = null) =>
        site.PostForm(H, new { dzyid = "u1", rq = "2031-03-07", spph, phurl = "z" + name, ontime = "2031-03-07 10:00:00", spid, oldurl = name, wzlj = Site.Url + "upload/" + name, issmwc = "是" },
            name, scan ?? Site.Png(400, 600));

    [Fact]
    public void PurchaseOrdersInRangeByNumberAndUnitText()
    {
        var s = Make();
        // Part of the order number and the unit's lower-case text find the order inside its month.
        var found = Rows(Post(new { type = 0, djbh = s.Djbh.Substring(0, 6), zjm = s.Dw.ToLower(), startTime = "2031-03-01", endTime = "2031-03-31" }));
        Assert.Equal("单位" + s.Dw, (string)Assert.Single(found)["dwmch"]);
        // The unit's full name as text, with a range in the next month, finds nothing.
        Assert.Empty(Rows(Post(new { type = 0, djbh = s.Djbh, zjm = "单位" + s.Dw, startTime = "2031-04-01", endTime = "2031-04-30" })));
        Assert.Empty(Rows(Post(new { type = 0, djbh = s.Djbh, zjm = "nobody", startTime = "2031-03-01", endTime = "2031-03-31" })));
    }

    [Fact]
    public void OrderLinesLeaveOutReturns()
    {
        var s = Make();
        var lines = Rows(Post(new { type = 3, djbh = s.Djbh }));
        Assert.Equal(new[] { s.G1, s.G2 }, lines.Select(l => (string)l["spid"]).OrderBy(x => x == s.G2));
        Assert.Equal(s.Name, (string)lines.First(l => (string)l["spid"] == s.G1)["spmch"]);
    }

    [Fact]
    public void GoodsSearchByNameAndBatchGivesEachGoodsOnce()
    {
        var s = Make();
        // G1 has two stock batches but is returned once.
        var found = Rows(Post(new { type = 2, zjm = s.Name, pihao = "" }));
        Assert.Equal(s.G1, (string)Assert.Single(found)["spid"]);
        // B2 is only the start of G1's stock batch B2 + "g", yet it still matches, so batch
        // matching is not exact.
        Assert.Single(Rows(Post(new { type = 2, zjm = "z" + s.G1, pihao = s.B2 })));
        Assert.Empty(Rows(Post(new { type = 2, zjm = s.Name, pihao = "none" })));
    }

    [Fact]
    public void GoodsBatchesWithImageCountsAndBatchImagesNewestFirst()
    {
        var s = Make();
        Site.Insert("sphwimg", new { spid = s.G1, spph = s.B1, wzlj = "a", ontime = "2031-03-07 09:00" });
        Site.Insert("sphwimg", new { spid = s.G1, spph = s.B1, wzlj = "b", ontime = "2031-03-07 11:00" });
        // With pihao and djbh both empty, type 1 lists all stock batches of G1.
        var batches = Rows(Post(new { type = 1, spid = s.G1, pihao = "", djbh = "" }));
        Assert.Equal(2, batches.Length);
        // count is the number of sphwimg rows of the batch; rq comes from the stock batch row.
        Assert.Equal(2, (int)batches.Single(b => (string)b["pihao"] == s.B1)["count"]);
        Assert.Equal("2031-03-05", (string)batches.Single(b => (string)b["pihao"] == s.B1)["rq"]);
        Assert.Equal(0, (int)batches.Single(b => (string)b["pihao"] == s.B2 + "g")["count"]);
        // dwmch is the name of the batch's source unit.
        Assert.Equal("单位" + s.Dw, (string)batches[0]["dwmch"]);
        // Given an order number, only batches on that order's lines are listed.
        Assert.Equal(s.B1, (string)Assert.Single(Rows(Post(new { type = 1, spid = s.G1, pihao = "", djbh = s.Djbh })))["pihao"]);
        // a batch with no source unit is listed with no unit name
        Site.Insert("sphwph", new { spid = s.G1, pihao = s.B1 + "n", pihao2 = s.B1 + "n", rq = "2031-03-07" });
        Assert.Equal("", (string)Rows(Post(new { type = 1, spid = s.G1, pihao = "", djbh = "" })).Single(b => (string)b["pihao"] == s.B1 + "n")["dwmch"]);

        // Type 4 lists the batch's images with the later ontime first.
        var images = Rows(Post(new { type = 4, spid = s.G1, spph = s.B1 }));
        Assert.Equal(new[] { "b", "a" }, images.Select(i => (string)i["wzlj"]));
    }

    [Fact]
    public async Task UploadSavesFileRowAndGoodsFlagsAndRefusesNamelessFile()
    {
        var s = Make();
        var name = Site.Unique("ph") + ".png";
        Assert.Equal("图片上传成功", (string)Upload(s.G1, s.B1, name)["Message"]);
        // The upload is stored byte for byte under its own name.
        Assert.Equal(Site.Png(400, 600), File.ReadAllBytes(Path.Combine(Site.Root, "upload", name)));
        // phurl is stored as "z" + name, and the row is found by oldurl.
        Assert.Equal("z" + name, Site.Scalar("SELECT phurl FROM sphwimg WHERE spid=@p0 AND spph=@p1 AND oldurl=@p2", s.G1, s.B1, name));
        Assert.Equal("是|是", Site.Scalar("SELECT CONCAT(is_sm,'|',is_smwc) FROM spkfk WHERE spid=@p0", s.G1));

        // Built by hand because the file part needs an empty quoted file name, which the PostForm
        // helper doesn't send.
        var nameless = new MultipartFormDataContent { { new StringContent(s.G2), "spid" }, { new StringContent(s.B2), "spph" } };
        var part = new ByteArrayContent(Site.Png());
        part.Headers.ContentDisposition = new ContentDispositionHeaderValue("form-data") { Name = "\"file\"", FileName = "\"\"" };
        nameless.Add(part);
        var refused = JsonNode.Parse(await (await site.Http.PostAsync(H, nameless)).Content.ReadAsStringAsync());
        Assert.Equal("图片上传失败文件名无效", (string)refused["Message"]);
        // A form with no file part is refused too; neither refusal adds a row or changes the goods
        // flags.
        Assert.Equal(1, (int)site.PostForm(H, new { spid = s.G2, spph = s.B2, issmwc = "是" })["Code"]);
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM sphwimg WHERE spid=@p0", s.G2));
        Assert.Equal("否", Site.Scalar("SELECT is_sm FROM spkfk WHERE spid=@p0", s.G2));
    }

    [Fact]
    public async Task ImportStampsCopiesThatTheReturnedUrlsFetch()
    {
        var s = Make();
        var name = Site.Unique("ph") + ".png";
        Upload(s.G1, s.B1, name);
        foreach (var isYZ in new[] { "Y", "N" })
        {
            var copy = Path.Combine(Site.Root, "zjbgPic", "z" + name);
            // The stamped copy is deleted before each pass, so type 7 must make it again, once
            // with isYZ "Y" and once with "N".
            File.Delete(copy);
            var res = Post(new { type = 7, spid = s.G1, spph = s.B1, isYZ });
            // On success, Message is the string "0".
            Assert.Equal("0", (string)res["Message"]);
            var url = (string)Assert.Single(Rows(res))["phurl"];
            Assert.Equal(Site.Url + "zjbgPic/z" + name, url);
            var fetched = await site.Http.GetByteArrayAsync(url);
            // The URL serves exactly the file written to zjbgPic.
            Assert.Equal(File.ReadAllBytes(copy), fetched);
            Assert.Equal((200, 30, 30), Pixel(fetched, 414, 200));
        }
    }

    [Fact]
    public void DeleteRemovesRowFileAndResetsGoodsFlags()
    {
        var s = Make();
        var name = Site.Unique("ph") + ".png";
        Upload(s.G1, s.B1, name);
        // The delete names the row by goods, batch, upload URL and stamped name.
        var del = new { type = 6, spid = s.G1, spph = s.B1, wzlj = Site.Url + "upload/" + name, phurl = "z" + name };
        Assert.Equal(0, (int)Post(del)["Code"]);
        Assert.False(File.Exists(Path.Combine(Site.Root, "upload", name)));
        Assert.Equal("0", Site.Scalar("SELECT COUNT(*) FROM sphwimg WHERE spid=@p0", s.G1));
        Assert.Equal("否|否", Site.Scalar("SELECT CONCAT(is_sm,'|',is_smwc) FROM spkfk WHERE spid=@p0", s.G1));
        // Once the row is gone, the same delete gets Code 1.
        Assert.Equal(1, (int)Post(del)["Code"]);
    }

    [Fact]
    public void LineUploadStateDrivesOrderSummaryStateAndSummaryCanBeSet()
    {
        var s = Make();
        // Reads the summary state of the seeded order.
        string Hz() => Site.Scalar("SELECT is_sc FROM jh_rkhz WHERE djbh=@p0", s.Djbh);
        // an earlier order received the same goods and batch; its line and state stay as they are
        var earlier = Site.Unique("PJ");
        Site.Insert("jh_rkhz", new { djbh = earlier, rq = "2031-03-01", dwbh = s.Dw, is_sc = 0 });
        Site.Insert("jh_rkmx", new { djbh = earlier, dj_sn = 1, rq = "2031-03-01", spid = s.G1, pihao = s.B1, pihao2 = s.B1, is_sc = 0, is_th = "否" });
        // Type 10 sets one line's is_sc and answers with the summary's new is_sc.
        var res = Post(new { type = 10, djbh = s.Djbh, spid = s.G1, pihao = s.B1, is_sc = 1 });
        Assert.Equal(1, (int)res["Data"]["is_sc"]);
        // With one of three lines marked, the summary becomes 1.
        Assert.Equal("1", Hz());
        Assert.Equal("1", Site.Scalar("SELECT is_sc FROM jh_rkmx WHERE djbh=@p0 AND dj_sn=1", s.Djbh));
        // The earlier order has the same goods and batch, yet type 10 changes only the line of the
        // order it names.
        Assert.Equal("0|0", Site.Scalar("SELECT CONCAT(m.is_sc,'|',h.is_sc) FROM jh_rkmx m JOIN jh_rkhz h ON h.djbh=m.djbh WHERE m.djbh=@p0", earlier));
        Post(new { type = 10, djbh = s.Djbh, spid = s.G2, pihao = s.B2, is_sc = 1 });
        // The returned line is matched by its own batch "R" + B2; with all three lines marked, the
        // summary becomes 2.
        Post(new { type = 10, djbh = s.Djbh, spid = s.G2, pihao = "R" + s.B2, is_sc = 1 });
        Assert.Equal("2", Hz());
        foreach (var (g, b) in new[] { (s.G1, s.B1), (s.G2, s.B2), (s.G2, "R" + s.B2) })
            Post(new { type = 10, djbh = s.Djbh, spid = g, pihao = b, is_sc = 0 });
        // With every line cleared, the summary goes back to 0.
        Assert.Equal("0", Hz());
        // A batch with no matching line gets Code 1.
        Assert.Equal(1, (int)Post(new { type = 10, djbh = s.Djbh, spid = s.G1, pihao = "none", is_sc = 1 })["Code"]);

        // Type 11 sets the summary directly.
        Assert.Equal(0, (int)Post(new { type = 11, djbh = s.Djbh, is_sc = 2 })["Code"]);
        Assert.Equal("2", Hz());
        Assert.Equal("unknown type", (string)Post(new { type = 5 })["Message"]);
    }

    [Fact]
    public void UploadHistoryOfEachKindInRangeWithUploaderName()
    {
        var s = Make();
        var u = Site.Unique("U");
        var y = Site.Unique("Y");
        // The upload rows carry dzyid; each history answer is expected to show that user's
        // dzyname.
        Site.Insert("cb_User", new { dzyid = u, dzyname = "名" + u });
        Site.Insert("mchk_hz", new { yjbh = y, dwmch = "单位" + y });
        var row = new { dzyid = u, rq = "2031-03-08", ontime = "2031-03-08 08:00" };
        Site.Insert("sphwimg", new { row.dzyid, row.rq, row.ontime, spid = s.G1, spph = s.B1, wzlj = "zj" + u });
        Site.Insert("fapiaoimg", new { row.dzyid, row.rq, row.ontime, djbh = s.Djbh, dj_sn = 1, wzjl = "fp" + u });
        Site.Insert("T_Shtximg", new { row.dzyid, row.rq, row.ontime, djbh = s.Djbh, dj_sn = 1, wzjl = "sh" + u });
        Site.Insert("dwimg", new { row.dzyid, row.rq, row.ontime, yjbh = y, wzlj = "dw" + u });
        Site.Insert("spimg", new { row.dzyid, row.rq, row.ontime, spid = s.G1, wzlj = "sp" + u });
        Site.Exec("UPDATE spkfk SET shengccj=NULL WHERE spid=@p0", s.G1);   // a goods with no maker is found by its name
        // Types 12 to 16 cover reports, invoices, delivery notes, unit images and goods images;
        // zjm is a goods name, order number or yjbh, and empty text for type 12 still finds the
        // row.
        foreach (var (type, zjm, link, key) in new[] { (12, s.Name, "wzlj", "zj"), (13, s.Djbh, "wzjl", "fp"), (14, s.Djbh, "wzjl", "sh"), (15, y, "wzlj", "dw"), (16, s.Name, "wzlj", "sp"), (12, "", "wzlj", "zj") })
        {
            // Answers may hold other seeds' rows, so only the row with this test's link value is
            // checked.
            var found = Rows(Post(new { type, zjm, startTime = "2031-03-01", endTime = "2031-03-31" })).Where(r => (string)r[link] == key + u);
            Assert.Equal("名" + u, (string)Assert.Single(found)["dzyname"]);
            // A range starting the day after the rows' rq excludes them.
            Assert.DoesNotContain(Rows(Post(new { type, zjm, startTime = "2031-03-09", endTime = "2031-03-31" })), r => (string)r[link] == key + u);
        }
    }

    [Fact]
    public async Task SealUploadReplacesPlaceholderAndNextStampUsesItNonImageRefused()
    {
        var seal = Path.Combine(Site.Root, "YinZhangImg", "zhijianbaogaozhang.png");
        // The placeholder seal is kept and written back in finally, so later stamps use it again.
        var placeholder = File.ReadAllBytes(seal);
        try
        {
            // A non-image upload gets Code 1 and writes nothing beside the seal.
            var bad = site.PostForm("Handler/YinZhang.ashx", new { }, "zhijianbaogaozhang.txt", Encoding.UTF8.GetBytes("no image"));
            Assert.Equal(1, (int)bad["Code"]);
            Assert.False(File.Exists(Path.ChangeExtension(seal, ".txt")));

            var red = Site.Png(50, 50);
            // A PNG upload replaces the seal file byte for byte.
            Assert.Equal(0, (int)site.PostForm("Handler/YinZhang.ashx", new { }, "zhijianbaogaozhang.png", red)["Code"]);
            Assert.Equal(red, File.ReadAllBytes(seal));

            // a blank scan (the old placeholder) shows where the red seal lands
            var s = Make();
            var name = Site.Unique("ph") + ".png";
            Upload(s.G1, s.B1, name, placeholder);
            var res = Post(new { type = 7, spid = s.G1, spph = s.B1, isYZ = "Y" });
            Assert.Equal("0", (string)res["Message"]);
            var url = (string)Rows(res)[0]["phurl"];
            var stamped = await site.Http.GetByteArrayAsync(url);
            // With the new seal at (414, 769) and the blank scan elsewhere, the stamp colour shows
            // only where the seal is drawn.
            Assert.Equal((200, 30, 30), Pixel(stamped, 414, 769));
            Assert.NotEqual((200, 30, 30), Pixel(stamped, 414, 200));
            // Importing again with isYZ "N" rewrites the same URL without the seal.
            Post(new { type = 7, spid = s.G1, spph = s.B1, isYZ = "N" });
            Assert.NotEqual((200, 30, 30), Pixel(await site.Http.GetByteArrayAsync(url), 414, 769));
        }
        finally
        {
            File.WriteAllBytes(seal, placeholder);
        }
    }

    /// <summary>RGB of pixel (x, y) of a non-interlaced 8-bit RGB/RGBA PNG.</summary>
    static (int, int, int) Pixel(byte[] png, int x, int y)
    {
        // Reads a big-endian 32-bit integer at p.
        int Be(int p) => png[p] << 24 | png[p + 1] << 16 | png[p + 2] << 8 | png[p + 3];
        // Byte 25 is the IHDR colour type; 6 (RGBA) means 4 bytes per pixel, anything else is read
        // as 3. Bytes 16 to 19 hold the width; for example, width 400 in RGB gives a stride of
        // 1200.
        int bpp = png[25] == 6 ? 4 : 3, stride = Be(16) * bpp;
        var idat = new MemoryStream();
        // Chunks start after the 8-byte signature; each is 4 length bytes, 4 type bytes, the data
        // and a 4-byte CRC, hence the step of 12 + length. All IDAT data is joined before
        // inflating.
        for (int p = 8; p < png.Length; p += 12 + Be(p))
            if (Encoding.ASCII.GetString(png, p + 4, 4) == "IDAT") idat.Write(png, p + 8, Be(p));
        idat.Position = 0;
        var raw = new MemoryStream();
        // PNG image data is a zlib stream, so ZLibStream inflates it in one go.
        new ZLibStream(idat, CompressionMode.Decompress).CopyTo(raw);
        var d = raw.ToArray();
        byte[] prev = new byte[stride], cur = new byte[stride];
        // Each scanline is a filter byte followed by stride bytes, so row r starts at r × (stride
        // + 1). Rows are unfiltered up to y, and the swap leaves row y in prev when the loop ends.
        for (int row = 0; row <= y; row++, (prev, cur) = (cur, prev))
            for (int i = 0, f = d[row * (stride + 1)]; i < stride; i++)
            {
                // a is the byte one pixel to the left, b the byte above and c the one above-left;
                // each is 0 off the image edge or above row 0.
                int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0, q = a + b - c;
                int paeth = Math.Abs(q - a) <= Math.Abs(q - b) && Math.Abs(q - a) <= Math.Abs(q - c) ? a : Math.Abs(q - b) <= Math.Abs(q - c) ? b : c;
                // Filter bytes 1 to 4 are Sub, Up, Average (floor of (a + b) / 2) and Paeth; 0
                // adds nothing. The byte cast wraps the sum mod 256.
                cur[i] = (byte)(d[row * (stride + 1) + 1 + i] + (f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? paeth : 0));
            }
        return (prev[x * bpp], prev[x * bpp + 1], prev[x * bpp + 2]);
    }
}
