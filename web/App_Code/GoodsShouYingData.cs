/*
 * Serves product and product-image data through SqlSugar queries: category rows, product lists
 * filtered by code prefix or fuzzy text, per-qualification image counts, and image listings, each
 * public method creating its own SqlHelper. Uploads write the posted file into the application's
 * uploadsp folder and then insert its spimg row. Deletion removes the database rows first and then
 * the file resolved from the stored path. ImportPic passes each stored image of a product and type
 * to the watermark helper and returns URLs under syPic/ built from each row's bhurl.
 */
using Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;

 public class GoodsShouYingData
{
    public object GetGoodsType()
    {
        SqlHelper helper = new SqlHelper();

        var libList = helper.Helper.Queryable<hzfamx>().Where(a => a.hzcode == "sp_init").ToList();

        return libList;
    }

    /// <summary>
    /// 按分类编号查询商品
    /// </summary>
    /// <param name="hzflbh">分类编号</param>
    /// <param name="isSc">是否只取无图片的商品</param>
    /// <returns></returns>
    public object GetGoods(string hzflbh, string isSc)
    {
        // Only the exact value "Y" selects the no-image mode; any other value, including null,
        // lists every active product under the prefix.
        if (isSc == "Y")
        {
            SqlHelper helper = new SqlHelper();

            // The left join keeps products that have no spimg row, and the IsNullOrEmpty filter
            // keeps those plus products whose image row has an empty path; a product with several
            // such rows comes back once per row. The prefix match compares trimmed values, so
            // hzflbh "01" matches spbh "0105".
            List<spkfk> model = helper.Helper.Queryable<spkfk, spimg>((a, s) => new object[] { SqlSugar.JoinType.Left, a.spid == s.spid }).Where((a, s) => SqlSugar.SqlFunc.StartsWith(a.spbh.Trim(), hzflbh.Trim()) && a.beactive == "是"
              && SqlSugar.SqlFunc.IsNullOrEmpty(s.wzlj)
            ).OrderBy(a => a.spbh).ToList();
            return model;
        }
        else
        {
            SqlHelper helper = new SqlHelper();

            List<spkfk> model = helper.Helper.Queryable<spkfk>().Where(a => SqlSugar.SqlFunc.StartsWith(a.spbh.Trim(), hzflbh.Trim()) && a.beactive == "是"
              ).OrderBy(a => a.spbh).ToList();
            return model;
        }
    }
    /// <summary>
    /// 商品捡货首页模糊查询
    /// </summary>
    /// <param name="zjm">查询集</param>
    /// <param name="pzwh">批准文号</param>
    /// <param name="sccj">生产厂家</param>
    /// <returns></returns>
    public object GetGoodsByZJM(string zjm, string pzwh, string sccj, string isSc)
    {
        if (isSc == "Y")
        {
            SqlHelper helper = new SqlHelper();

            // The search text may hit the mnemonic code, product code or name, while approval
            // number and manufacturer must both also match; unlike GetGoods no ordering is
            // applied.
            List<spkfk> model = helper.Helper.Queryable<spkfk, spimg>((a, s) => new object[] { SqlSugar.JoinType.Left, a.spid == s.spid }).Where((a, s) => (a.zjm.Contains(zjm) || a.spbh.Contains(zjm)
               || a.spmch.Contains(zjm)) && a.pizhwh.Contains(pzwh) && a.shengccj.Contains(sccj)
               && a.beactive == "是"
               && SqlSugar.SqlFunc.IsNullOrEmpty(s.wzlj)
            ).ToList();
            return model;
        }
        else
        {
            SqlHelper helper = new SqlHelper();

            List<spkfk> model = helper.Helper.Queryable<spkfk>().Where(a => (a.zjm.Contains(zjm) || a.spbh.Contains(zjm)
               || a.spmch.Contains(zjm)) && a.pizhwh.Contains(pzwh) && a.shengccj.Contains(sccj)
               && a.beactive == "是"
            ).ToList();
            return model;
        }
    }
    /// <summary>
    /// 获取产品资质
    /// </summary>
    /// <param name="spid">商品编码</param>
    /// <returns></returns>
    public object GetGoodsZiZhi(string spid)
    {
        SqlHelper helper = new SqlHelper();
        //取类型
        List<spzzlx> typeModel = helper.Helper.Queryable<spzzlx>().ToList();
        //遍历按类型取出
        var picList = helper.Helper.Queryable<spimg>().Where(a => a.spid.Trim() == spid).ToList();
        //这里显示资质
        var model = typeModel.Select(a =>
        {
            // Counts images whose trimmed tplx equals the type's trimmed zzbh; for example two
            // images of type "01" give ok = 2, and a type with no image still appears with ok = 0.
            var c = picList.Where(b => b.tplx.Trim() == a.zzbh.Trim()).Count();
            return new { ok = c, zzbh = a.zzbh, zzid = a.zzid, zzname = a.zzname };

        }).ToList();
        return model;
    }
    /// <summary>
    /// 获取商品图片
    /// </summary>
    /// <param name="spid">商品编码</param>
    /// <param name="tplx">图片类型</param>
    /// <returns></returns>
    public object GetGoodsImg(string spid, string tplx)
    {
        SqlHelper helper = new SqlHelper();

        // Both values must match exactly; the newest-first sort is applied in memory after the
        // fetch.
        var lib = helper.Helper.Queryable<spimg>().Where(a => a.spid == spid && a.tplx == tplx).ToList();
        //按时间倒序
        return lib.OrderByDescending(d => d.ontime);
    }
    //上传图片
    public bool UpLoadPic(HttpContext httpContext, Models.spimg obj, out string msg)
    {

        // msg is an out parameter, so every branch below assigns it; flag stays false unless the
        // insert reports rows.
        bool flag = false;
        try
        {
            SqlHelper helper = new SqlHelper();
            //获取文件
            HttpPostedFile file = httpContext.Request.Files[0];
            // Turning backslashes into slashes lets GetFileName strip a client-side path, e.g.
            // "C:\pics\a.jpg" becomes "a.jpg".
            string fileName = Path.GetFileName(file.FileName.Replace('\\', '/'));
            string permanent = HttpRuntime.AppDomainAppPath + "\\" + "uploadsp" + "\\";
            if (!Directory.Exists(permanent))
            {
                Directory.CreateDirectory(permanent);
            }


            // Checks run in order: extension, existing file of the same name, then available
            // space; only the last passing case writes anything.
            if (!IsImageFileName(fileName))
            {
                msg = "文件格式不支持，上传失败";
                flag = false;
            }
            else if (File.Exists(permanent + fileName))
            {
                msg = "存在相同名称的图片，请重命名后重新上传";
                flag = false;
            }
            else if (helper.HasSpaceFor(file))
            {
                // The file is written before the row is inserted; a name already taken is refused
                // above.
                file.SaveAs(permanent + fileName);
                //保存到数据
                var n = helper.Helper.Insertable<Models.spimg>(obj).ExecuteCommand();
                // n is the inserted row count; when it is zero the file written above remains on
                // disk while failure is reported.
                if (n > 0)
                {
                    flag = true;
                    msg = "图片上传成功";
                }
                else
                {
                    msg = "数据库操作失败,请重新上传";
                    flag = false;
                }

            }
            else
            {
                msg = "内存空间已满，上传失败，请清理空间";
                flag = false;
            }

        }
        catch (Exception e)
        {
            // Any exception, for instance a request with no posted file at index 0, ends here with
            // the message logged and returned.
            Log.Error("商品图片上传", e.Message);
            msg = "图片保存失败" + e.Message;
            flag = false;
        }
        return flag;

    }
    //文件扩展名须为系统图片解码器支持的格式
    private static bool IsImageFileName(string fileName)
    {
        // For "a.jpg" the extension ".jpg" becomes the pattern "*.JPG", which is compared
        // case-insensitively with each entry of every decoder's semicolon-separated extension
        // list.
        string ext = Path.GetExtension(fileName);
        if (string.IsNullOrEmpty(ext))
        {
            // A name without an extension is rejected outright.
            return false;
        }
        string pattern = "*" + ext.ToUpperInvariant();
        return System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders()
            .Any(c => !string.IsNullOrEmpty(c.FilenameExtension)
                && c.FilenameExtension.Split(';').Any(e => e.Trim().ToUpperInvariant() == pattern));
    }
    /// <summary>
    /// 导入图片
    /// </summary>
    /// <param name="spid"></param>
    /// <param name="zzbh"></param>
    /// <param name="isyz"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public object ImportPic(string spid, string zzbh, string isyz, out string msg)
    {
        //取图片列表
        var model = new SqlHelper().Helper.Queryable<spimg>().Where(a => a.spid == spid && a.tplx == zzbh).ToList();
        //根据图片列表转换水印并导入指定水印目录
        try
        {
            // The image query above runs outside this try, so a database failure propagates
            // instead of setting msg.
            YinZhangHelper yin = new YinZhangHelper();
            GetModelHelper getModelHelper = new GetModelHelper();

            foreach (var item in model)
            {

                // ReturnPath maps the stored relative wzlj to a file path on disk.
                string path = getModelHelper.ReturnPath(item.wzlj);
                // This blank bitmap is used only when the file is missing, and in that case no
                // watermark is written for the item; it is disposed before the file replaces it.
                Image img = new Bitmap(829, 1169);
                try
                {
                    if (File.Exists(path))
                    {
                        img.Dispose();
                        img = Image.FromFile(path, true);
                        // The item's bhurl and whether isyz is exactly "Y" are passed to the
                        // watermark call along with the loaded image.
                        yin.AddWaterPic(img, EPictureType.gz, item.bhurl, isyz == "Y");
                    }
                }
                finally
                {
                    img.Dispose();
                }



            }
            // "0" signals that every item was processed; an exception stops the remaining items,
            // and msg carries its text.
            msg = "0";
        }
        catch (Exception e)
        {
            msg = "图片操作失败" + e.Message;
        }
        {
            // Runs after the try/catch whatever its outcome, so a URL is returned for every row
            // even when watermarking failed for some.
            GetModelHelper getModelHelper = new GetModelHelper();
            string ip = getModelHelper.ReturnIp();
            ip += "syPic/";
            //返回处理后的图片路径
            return model.Select(a =>
            {
                return new { path = ip + a.bhurl };

            }).ToList();
        }
    }
    /// <summary>
    /// 删除图片
    /// </summary>
    ///
    public bool DelPic(string spid, string wzlj, string bhurl)
    {
        SqlHelper helper = new SqlHelper();
        //取图片实体
        var lib = helper.Helper.Queryable<spimg>().Where(a => a.spid == spid && a.wzlj == wzlj).First();
        if (lib == null)
            return false;

        // Deletes every row with this spid and wzlj; the file path is taken from the row read
        // beforehand.
        int n = helper.Helper.Deleteable<spimg>().Where(a => a.spid == spid && a.wzlj == wzlj).ExecuteCommand();
        //获取文件路径
        GetModelHelper getModelHelper = new GetModelHelper();
        var str = getModelHelper.ReturnPath(lib.wzlj);
        // The file is removed only after at least one row was deleted; a file already missing
        // still yields true.
        if (n > 0)
        {
            if (System.IO.File.Exists(str))
            {
                File.Delete(str);
            }
            return true;
        }
        return false;
    }
}
