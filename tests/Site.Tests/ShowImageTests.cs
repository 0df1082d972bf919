/*
 * Checks that ShowImage.aspx, for one goods id, lists that goods' images with category labels and
 * options, and leaves out the images of other goods. It then checks that the cont parameter
 * narrows both the images and the options to a single category.
 */
namespace Site.Tests;

public class ShowImageTests
{
    [Fact]
    public void ListsGoodsLicenceImagesWithCategoriesAndNarrowsByCont()
    {
        var spid = Site.Unique("SP");
        Site.Insert("spzzlx", new { zzid = Site.Unique("z"), zzbh = "SI01", zzname = "营业执照" });
        Site.Insert("spzzlx", new { zzid = Site.Unique("z"), zzbh = "SI02", zzname = "药品注册证" });
        Site.Insert("spimg", new { spid, tplx = "SI01", wzlj = "/upload/" + spid + "_a.png", ontime = "1" });
        Site.Insert("spimg", new { spid, tplx = "SI02", wzlj = "/upload/" + spid + "_b.png", ontime = "2" });
        // This image's spid only adds a suffix to the tested id, so its absence shows that the
        // page matches the whole id.
        Site.Insert("spimg", new { spid = spid + "x", tplx = "SI01", wzlj = "/upload/other.png", ontime = "3" });

        var page = new Site().Get("ShowImage.aspx?type=sp&bh=" + spid + "&cont=");
        Assert.Contains("title=\"/upload/" + spid + "_a.png\"", page);
        Assert.Contains("<li class=\"liSI02\">/upload/" + spid + "_b.png</li>", page);
        Assert.Contains("<option value=\"SI01\">营业执照</option>", page);
        Assert.Contains("<option value=\"SI02\">药品注册证</option>", page);
        Assert.DoesNotContain("other.png", page);
        Assert.Contains("src=\"/upload/" + spid + "_a.png\"", page);

        var narrowed = new Site().Get("ShowImage.aspx?type=sp&bh=" + spid + "&cont=SI02");
        Assert.Contains(spid + "_b.png", narrowed);
        Assert.DoesNotContain(spid + "_a.png", narrowed);
        // With cont=SI02 the SI01 option also disappears, so the options follow the images shown
        // rather than every spzzlx row.
        Assert.DoesNotContain("<option value=\"SI01\">", narrowed);
    }
}
