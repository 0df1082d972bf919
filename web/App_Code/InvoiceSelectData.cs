/*
 * Looks up purchase receipt orders by joining the jh_rkhz header to jh_rkmx details, mchk units
 * and spkfk products, and manages invoice images kept as fapiaoimg rows plus files on disk. Each
 * method builds its own SqlHelper and uses its SqlSugarClient, so no state is shared between
 * calls. UploadPic saves the posted file and then inserts its rows. DelPic deletes rows first and
 * removes the file only when no row still points to it. ImportPic loads linked rows, watermarks
 * each existing file and returns URLs built from the rows' phurl.
 */
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;

/// <summary>
/// InvoiceSelectData 的摘要说明
/// </summary>
public class InvoiceSelectData
{
    /// <summary>
    /// 根据单位名称查订单
    /// </summary>
    /// <param name="dwmch"></param>
    /// <returns></returns>
    public object GetRuKuOrder(string dwmch, string djbh, string startTime, string endTime)
    {
        SqlHelper helper = new SqlHelper();
        SqlSugarClient hp = helper.Helper;

        // The inner join to mchk drops orders whose dwbh has no unit, while the left join to spkfk
        // keeps details without a product. The keyword matches either the unit name or its zjm,
        // and rq must lie between the two string bounds. Sorting is by rq descending, then unit
        // name. Grouping on header columns collapses the detail rows so an order is not repeated
        // once per detail line, and a second grouping by djbh is applied before ToList.
        var list = hp.Queryable<jh_rkhz, jh_rkmx, mchk, spkfk>((a, b, c, d) => new object[] {
        JoinType.Inner,a.djbh==b.djbh ,
        JoinType.Inner,a.dwbh==c.dwbh ,
        JoinType.Left,b.spid==d.spid}).
        Where((a, b, c, d) => (c.dwmch.Contains(dwmch) || c.zjm.Contains(dwmch)) && a.djbh.Contains(djbh) && SqlFunc.Between(a.rq, startTime, endTime)).
        OrderBy(a => a.rq, OrderByType.Desc).
        OrderBy((a, b, c) => c.dwmch, OrderByType.Asc).GroupBy((a, b, c) => new
        {
            a.rq,
            a.djbh,
            a.ywy,
            c.danwbh,
            c.dwmch,
            a.hsje
        })
            .Select((a, b, c) => new
            {
                a.djbh,
                a.rq,
                dwmch = c.dwmch,
                a.hsje,
                a.ywy,
                c.danwbh
            })
        .GroupBy(a => a.djbh).ToList();

        // The result is returned as object, so callers receive the list untyped.
        return list;
    }

    /// <summary>
    /// 获取当前订单下的发票号
    /// </summary>
    /// <param name="djbh"></param>
    /// <returns></returns>
    public object GetFaPiaoHao(string djbh)
    {
        SqlHelper helper = new SqlHelper();
        // Grouping on djbh and fapiaohao yields each distinct invoice number of the order once,
        // even when many detail rows share it.
        var list = helper.Helper.Queryable<jh_rkmx>().Where(a => a.djbh == djbh)
            .GroupBy((a) => new { a.djbh, a.fapiaohao })
            .Select(a => new { a.fapiaohao })
            .ToList();

        return list;
    }

    /// <summary>
    /// 根据助记码搜索明细
    /// </summary>
    /// <param name="zjm"></param>
    /// <param name="pihao"></param>
    /// <param name="fapiaohao"></param>
    /// <returns></returns>
    public object GetMxByZjm(string zjm, string pihao, string fapiaohao)
    {
        SqlHelper helper = new SqlHelper();
        SqlSugarClient hp = helper.Helper;

        // Unlike GetRuKuOrder, the unit join is left, so orders without a unit still match. The
        // keyword is tested against the product zjm, the product name and the salesperson. Detail
        // pihao2 and fapiaohao must also match, there is no date filter, and rq sorts ascending.
        var list = hp.Queryable<jh_rkhz, jh_rkmx, mchk, spkfk>((a, b, c, d) => new object[] {
        JoinType.Inner,a.djbh==b.djbh ,
        JoinType.Left,a.dwbh==c.dwbh ,
        JoinType.Left,b.spid==d.spid})
            .Where((a, b, c, d) => (d.zjm.Contains(zjm) || d.spmch.Contains(zjm) || a.ywy.Contains(zjm)) && b.pihao2.Contains(pihao) && b.fapiaohao.Contains(fapiaohao))
        .OrderBy(a => a.rq, OrderByType.Asc)
        .OrderBy((a, b, c) => c.dwmch, OrderByType.Asc)
        .GroupBy((a, b, c) => new
        {
            a.rq,
            a.djbh,
            a.ywy,
            c.danwbh,
            c.dwmch,
            a.hsje
        })
            .Select((a, b, c) => new
            {
                a.djbh,
                a.rq,
                dwmch = c.dwmch,
                a.hsje,
                a.ywy,
                c.danwbh
            })
        .GroupBy(a => a.djbh).ToList();

        return list;
    }

    /// <summary>
    /// 根据单据编号查询已上传好的图片
    /// </summary>
    /// <param name="djbh"></param>
    /// <param name="flbh"></param>
    /// <returns></returns>
    public object GetOrderPic(string djbh, int[] dj_sn, string flbh)
    {
        SqlHelper helper = new SqlHelper();

        // Only images whose dj_sn is in the given array are returned, so the caller chooses which
        // detail lines to include.
        var list = helper.Helper.Queryable<fapiaoimg>().Where(a => a.djbh == djbh && dj_sn.Contains(a.dj_sn)).ToList();

        // The sort runs in memory after loading, newest ontime first.
        return list.OrderByDescending(d => d.ontime);
    }

    /// <summary>
    /// 上传发票图片
    /// </summary>
    /// <param name="httpContext"></param>
    /// <param name="list"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool UploadPic(HttpContext httpContext, List<fapiaoimg> list, out string msg)
    {

        bool result = false;
        try
        {
            SqlHelper helper = new SqlHelper();
            // Only the first posted file is written; the rows in list are inserted as given and
            // are not derived from the file.
            HttpPostedFile fileupload = httpContext.Request.Files[0];
            // Backslashes become forward slashes before taking the file name, so a client path
            // such as C:\pics\a.jpg still yields a.jpg.
            string picName = Path.GetFileName(fileupload.FileName.Replace('\\', '/'));
            string folderPath = System.Web.HttpRuntime.AppDomainAppPath + @"upload\"; //filepath 可以自定义
            if (!System.IO.Directory.Exists(folderPath))
            {
                System.IO.Directory.CreateDirectory(folderPath);
            }
            // The checks run in order: extension, then name collision in the upload folder, then
            // free space. The first one that fails sets the message and nothing is written.
            if (!IsImageFileName(picName))
            {
                msg = "文件类型不支持，上传失败";
                result = false;
            }
            else if (File.Exists(folderPath + picName))
            {
                msg = "存在相同名称的图片，请重命名后重新上传";
                result = false;
            }
            else if (helper.HasSpaceFor(fileupload))
            {
                fileupload.SaveAs(folderPath + picName);

                int a = helper.Helper.Insertable(list.ToArray()).ExecuteCommand();
                // Success needs one affected row per list item; for example, three items and 2
                // affected rows give the database failure message.
                if (a == list.Count)
                {
                    msg = "图片上传成功";
                    result = true;
                }
                else
                {
                    msg = "数据库操作失败";
                    result = false;
                }
            }
            else
            {
                msg = "内存空间已满，上传失败，请清理空间";
                result = false;
            }
        }
        catch (Exception e)
        {
            // Any exception, such as a request with no posted file, is logged and its message is
            // returned through msg.
            Log.Error("发票图片", e.Message);
            msg = "图片上传出错" + e.Message;
            result = false;
        }
        return result;

    }

    /// <summary>
    /// 删除发票图片
    /// </summary>
    /// <param name="spidArr"></param>
    /// <param name="wzjl"></param>
    /// <param name="djbh"></param>
    /// <param name="flbh"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool DelPic(string[] spidArr, string wzjl, string djbh, string flbh, out string msg)
    {

        bool result = false;
        try
        {
            SqlHelper helper = new SqlHelper();
            GetModelHelper getModelHelper = new GetModelHelper();

            // This row is used only to resolve the file path from wzjl.
            var model = helper.Helper.Queryable<fapiaoimg>().Where(a => a.wzjl == wzjl).First();
            string path = getModelHelper.ReturnPath(model.wzjl);
            // Only rows matching all three conditions go, so rows of other orders that share the
            // same wzjl are kept.
            helper.Helper.Deleteable<fapiaoimg>().Where(a => spidArr.Contains(a.spid) && a.wzjl == wzjl && a.djbh == djbh).ExecuteCommand();

            //当附件表中已经没有该图片信息时，直接删除附件
            int count = helper.Helper.Queryable<fapiaoimg>().Where(a => a.wzjl == wzjl).Count();
            // The physical file goes only when no fapiaoimg row references the wzjl any more,
            // because other orders may still use it.
            if (count == 0 && File.Exists(path))
            {
                File.Delete(path);
            }
            result = true;
            msg = "图片删除成功";
        }
        catch (Exception e)
        {
            result = false;
            msg = "图片删除失败" + e.Message;
            Log.Error("发票图片删除", e.Message);
        }
        return result;

    }

    /// <summary>
    /// 获取发票图片
    /// </summary>
    /// <param name="djbh"></param>
    /// <param name="flbh"></param>
    /// <returns></returns>
    public object ImportPic(string djbh, int[] dj_sn, string flbh, string isYz, out string msg)
    {
        SqlHelper helper = new SqlHelper();
        // The rows are loaded outside the try, so the URL list below is still returned when image
        // handling fails.
        List<fapiaoimg> linklist = helper.Helper.Queryable<fapiaoimg>().Where(a => a.djbh == djbh && dj_sn.Contains(a.dj_sn)).ToList();

        try
        {
            YinZhangHelper yinzhang = new YinZhangHelper();
            GetModelHelper getModelHelper = new GetModelHelper();
            string path;
            System.Drawing.Image image;
            foreach (fapiaoimg l in linklist)
            {
                path = getModelHelper.ReturnPath(l.wzjl);
                // A blank bitmap gives the finally block an image to dispose in every case. When
                // the file exists, that bitmap is disposed and replaced by the loaded file.
                image = new System.Drawing.Bitmap(829, 1169);
                try
                {
                    if (File.Exists(path))
                    {
                        image.Dispose();
                        image = System.Drawing.Image.FromFile(path, true);
                        // isYz equal to "Y" is passed as true; any other value, null included,
                        // passes false.
                        yinzhang.AddWaterPic(image, EPictureType.fp, l.phurl, isYz == "Y");
                    }
                }
                finally
                {
                    image.Dispose();
                }

            }
            // "0" marks success. On an exception, msg holds the error and the loop stops at the
            // failing row.
            msg = "0";
        }
        catch (Exception e)
        {
            msg = "图片操作失败" + e.Message;
        }
        {
            // This block runs after both the try and the catch, so URLs are built either way: the
            // ReturnIp value, then fpPic/, then each row's phurl.
            GetModelHelper getModelHelper = new GetModelHelper();
            string ip = getModelHelper.ReturnIp();
            ip = ip + "fpPic/";
            var list = linklist.Select(a => new { path = ip + a.phurl }).ToList();
            return list;
        }

    }

    /// <summary>
    /// 判断文件扩展名是否为系统可解码的图片格式
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    internal static bool IsImageFileName(string fileName)
    {
        // GetExtension keeps the dot, so a name with no extension returns false at once.
        string ext = Path.GetExtension(fileName);
        if (string.IsNullOrEmpty(ext))
        {
            return false;
        }
        foreach (System.Drawing.Imaging.ImageCodecInfo codec in System.Drawing.Imaging.ImageCodecInfo.GetImageDecoders())
        {
            if (string.IsNullOrEmpty(codec.FilenameExtension))
            {
                continue;
            }
            foreach (string pattern in codec.FilenameExtension.Split(';'))
            {
                // Decoder patterns such as *.JPG;*.JPEG are split on ';', trimmed and stripped of
                // '*', giving .JPG. The comparison ignores case, so a.jpg matches.
                if (string.Equals(pattern.Trim().TrimStart('*'), ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        return false;
    }

}
