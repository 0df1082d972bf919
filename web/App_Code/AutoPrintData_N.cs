/*
 * Builds watermarked image URL lists for one outbound document number (djbh), and separately marks
 * that document's header row. GetImg handles the requested image kinds in order. For each kind it
 * joins the outbound detail lines with that kind's image table, watermarks every image whose local
 * file exists, and appends a URL under a per-kind folder. ChangZT works on its own. Each method
 * opens its own SqlHelper, so calls share no state.
 */
using Models;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Web;
using System.Web.Configuration;
using System.Drawing.Imaging;
using System.Data;
using ICSharpCode.SharpZipLib.Zip;

public class AutoPrintData_N
{
    public AutoPrintData_N()
    {

    }


    /// <summary>
    /// 获取图片url
    /// </summary>
    /// <param name="djbh"></param>
    /// <returns></returns>
    public object GetImg(List<EImgType> type, string djbh, string isyz)
    {
        //返回图片
        List<string> list = new List<string>();
        SqlHelper helper = new SqlHelper();
        YinZhangHelper yz = new YinZhangHelper();
        GetModelHelper modelHelper = new GetModelHelper();

        // URLs are appended in the order the kinds are given. A kind listed twice adds its URLs
        // twice, and a kind matched by no branch adds nothing.
        foreach (EImgType t in type)
        {
            //检查报告
            if (t == EImgType.zjbg)
            {
                // Inspection-report images match detail lines on spid and on pihao2 against spph.
                // Only lines whose is_th is "否" count, and each matching image row yields one URL.
                var list1 = helper.Helper.Queryable<pf_ckmx, sphwimg>((a, b) => a.spid == b.spid && a.pihao2 == b.spph).Where((a, b) => a.djbh == djbh && a.is_th == "否").Select((a, b) => new {
                    wzlj = b.wzlj, phurl = b.phurl
                }).ToList();
                string ip = modelHelper.ReturnIp() + "zjbgPic/";
                foreach (var p in list1)
                {
                    // The watermark step runs only when this file exists on disk. The URL is still
                    // added below when it does not.
                    string path = modelHelper.ReturnPath(p.wzlj);
                    //添加水印
                    if (System.IO.File.Exists(path))
                    {
                        // The image is disposed in finally, so the file is released even if
                        // AddWaterPic throws. isyz must equal "Y" exactly; null or any other value
                        // passes false.
                        var a = Image.FromFile(path, true);
                        try { yz.AddWaterPic(a, EPictureType.zjbg, p.phurl,isyz=="Y"); }
                        finally { a.Dispose(); }
                    }


                    // The URL is the ReturnIp base plus the kind's folder plus phurl, never the
                    // local path.
                    list.Add(ip + p.phurl);
                }
            }
            //发票
            else if (t == EImgType.fp)
            {
                // Invoice images join on pihao rather than pihao2, and their stored path comes
                // from the wzjl column.
                var list2 = helper.Helper.Queryable<pf_ckmx, fapiaoimg>((a, b) => a.spid == b.spid && a.pihao == b.pihao).Where((a, b) => a.djbh == djbh && a.is_th == "否").Select((a, b) => new {
                    wzlj = b.wzjl, phurl = b.phurl
                }).ToList();
                string ip = modelHelper.ReturnIp() + "fpPic/";
                foreach (var p in list2)
                {
                    string path = modelHelper.ReturnPath(p.wzlj);
                    //添加水印
                    if (System.IO.File.Exists(path))
                    {
                        var a = Image.FromFile(path, true);
                        try { yz.AddWaterPic(a, EPictureType.fp, p.phurl,isyz=="Y"); }
                        finally { a.Dispose(); }
                    }

                    list.Add(ip + p.phurl);
                }
            }
            //随货同行
            else if (t == EImgType.shtx)
            {
                // Delivery-note images are reached through receiving lines. Outbound lines match
                // non-returned receiving lines by spid and pihao, and grouping by receiving djbh
                // leaves each number once.
                var list3 = helper.Helper.Queryable<pf_ckmx, jh_rkmx>((a, b) => a.spid == b.spid && a.pihao == b.pihao).Where((a, b) => a.djbh == djbh && a.is_th == "否" && b.is_th == "否").GroupBy((a, b) => b.djbh).Select((a, b) => new {
                    djbh = b.djbh
                }).ToList();
                List<string> djbhList = new List<string>();
                foreach (var i in list3)
                {
                    djbhList.Add(i.djbh);
                }
                // An empty list of receiving documents yields no delivery-note images.
                var list4 = helper.Helper.Queryable<T_Shtximg>().In(a => a.djbh, djbhList.ToArray()).Select(a => new {
                    wzlj = a.wzjl,
                    phurl = a.phurl
                }).ToList();
                string ip = modelHelper.ReturnIp() + "shtxPic/";
                foreach (var p in list4)
                {
                    string path = modelHelper.ReturnPath(p.wzlj);
                    //添加水印
                    if (System.IO.File.Exists(path))
                    {
                        var a = Image.FromFile(path, true);
                        try { yz.AddWaterPic(a, EPictureType.shtx, p.phurl,isyz=="Y"); }
                        finally { a.Dispose(); }
                    }

                    list.Add(ip + p.phurl);
                }
            }
        }


        return list;
    }

    /// <summary>
    /// 转换状态为1
    /// </summary>
    /// <param name="djbh"></param>
    /// <returns></returns>
    public bool ChangZT(string djbh)
    {
        SqlHelper helper = new SqlHelper();
        // Every pf_ckhz row with this djbh is updated, and true means at least one row changed.
        int result = helper.Helper.Updateable<pf_ckhz>().UpdateColumns(a => a.iswc == "完").Where(a => a.djbh == djbh).ExecuteCommand();
        if (result > 0)
            return true;
        return false;
    }
}
