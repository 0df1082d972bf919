/*
 * Builds, for one outbound order number, a list of printable image records (quality reports,
 * invoices and receipts that travel with the goods) and marks an order as finished. GetImg runs
 * one joined query per requested image kind, watermarks each image file found on disk through
 * AddWaterPic, then replaces wzlj with a web address. Records of all kinds go into one list, in
 * the order of the type list. ChangZT only updates the iswc column of the order header.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.IO;
using System.Drawing;

public class AutoPrintData
{
    public AutoPrintData()
	{
	}

    #region 自动打印接口 -获取图片地址

    /// <summary>
    /// An empty type list returns an empty list, and a kind listed twice adds its records twice.
    /// isyz turns on the stamp only when it equals "Y"; any other value, null included, passes
    /// false.
    /// </summary>
    public object GetImg(List<EImgType> type, string djbh,string isyz)
    {
        List<AutoPrintResult> result = new List<AutoPrintResult>();             // 结果集

        SqlHelper sqlhelper = new SqlHelper();
        YinZhangHelper yzHelper = new YinZhangHelper();
        GetModelHelper modelHelper = new GetModelHelper();
        foreach (EImgType item in type)
        {
           
            switch (item)
            {
                case EImgType.zjbg:

                    #region [取出质检报告 返回视图页面]
                    // Order lines join report images on product id and pihao2 against spph. Only
                    // lines of this order whose is_th is "否" are kept, and each matching
                    // line-image pair gives one record.
                    var zjbgResult = sqlhelper.Helper.Queryable<Models.pf_ckmx, Models.sphwimg, Models.spkfk,Models.pf_ckhz,Models.mchk>(
                        (a, b, c, d, e) => a.spid == b.spid && a.pihao2 == b.spph 
                        && a.spid == c.spid && a.djbh == d.djbh
                        && d.dwbh==e.dwbh)
                        .Where((a, b) => a.djbh == djbh && a.is_th == "否").
                    Select<AutoPrintResult>((a, b, c, d, e) => new AutoPrintResult() { wzlj = b.wzlj, phurl = b.phurl, ckdjbh = a.djbh, shengccj = c.shengccj, spbh = a.pihao2, dwmch = e.dwmch, spmch = c.spmch }).ToList();

                    // The final address is the ReturnIp value, then "zjbgPic/", then phurl.
                    string taoBanUrl = string.Concat(modelHelper.ReturnIp(), "zjbgPic/");       // 替代前缀
                    foreach (var item2 in zjbgResult)
                    {

                        // 保存水印图片
                        var path = modelHelper.ReturnPath(item2.wzlj);
                        // A missing file gets no watermark, but its record is still added with the
                        // web address.
                        if (File.Exists(path))
                        {
                            Image im = Image.FromFile(path, true);          //从图像文件创建新Image.
                            // The image is disposed in finally so the file is released even if
                            // AddWaterPic throws; the exception still ends the whole call.
                            try { yzHelper.AddWaterPic(im, EPictureType.zjbg, item2.phurl, isyz == "Y"); }
                            finally { im.Dispose(); }
                        }
                        // wzlj is overwritten only after watermarking, because the watermark step
                        // needs the local path it held.
                        item2.wzlj = string.Concat(taoBanUrl, item2.phurl);

                        result.Add(item2);
                    }
                    #endregion

                    break;
                case EImgType.fp:
                    #region [取出发票 返回视图页面]
                    // Unlike the report query, invoices match on pihao rather than pihao2, and the
                    // path comes from the wzjl column.
                    var fpResult = sqlhelper.Helper.Queryable<Models.pf_ckmx, Models.fapiaoimg, Models.spkfk, Models.pf_ckhz, Models.mchk>(
                        (a, b, c, d, e) => a.spid == b.spid && a.pihao == b.pihao
                        && c.spid == a.spid && d.djbh == a.djbh
                        && d.dwbh == e.dwbh)
                        .Where((a, b) => a.djbh == djbh && a.is_th == "否").
                    Select<AutoPrintResult>((a, b, c, d, e) => new AutoPrintResult() { wzlj = b.wzjl, phurl = b.phurl, ckdjbh = a.djbh, shengccj = c.shengccj, spbh = a.pihao2, dwmch = e.dwmch, spmch = c.spmch }).ToList();

                    string fpWeb = string.Concat(modelHelper.ReturnIp(), "fpPic/");       // 替代前缀
                    foreach (var item2 in fpResult)
                    {
                        // 保存水印图片
                        var path = modelHelper.ReturnPath(item2.wzlj);
                        if (File.Exists(path))
                        {
                            Image im = Image.FromFile(path, true);          //从图像文件创建新Image.
                            try { yzHelper.AddWaterPic(im, EPictureType.fp, item2.phurl, isyz == "Y"); }
                            finally { im.Dispose(); }
                        }
                        item2.wzlj = string.Concat(fpWeb, item2.phurl);

                        result.Add(item2);
                    }
                    #endregion
                    break;
                case EImgType.shtx:
                    #region [取出随货同行 返回视图页面]
                    // Finds the inbound orders whose lines share product id and batch with this
                    // outbound order, neither side returned. Grouping by inbound number gives each
                    // number once.
                    var shtxResult = sqlhelper.Helper.Queryable<Models.pf_ckmx, Models.jh_rkmx>
                        ((a, b) => a.spid == b.spid && a.pihao == b.pihao)
                        .Where((a,b)=>a.djbh==djbh && a.is_th=="否" && b.is_th == "否")
                        .GroupBy((a, b) => b.djbh).Select((a, b) => new { djbh = b.djbh }).ToList();

                    // This list feeds the In filter of the next query.
                    List<string> shtxdjbh = new List<string>();
                    foreach (var item2 in shtxResult)
                    {
                        shtxdjbh.Add(item2.djbh);
                    }
                 
                    // If shtxdjbh is empty, In returns no rows; spbh, shengccj and spmch are left
                    // empty because receipt barcodes are per inbound order, not per product. The
                    // grouping gives each image once, however many order lines match.
                    var shtx = sqlhelper.Helper.Queryable<Models.T_Shtximg, Models.pf_ckhz, Models.mchk, Models.jh_rkmx, Models.pf_ckmx>((a, b, c, d, e) => a.djbh == d.djbh && b.dwbh == c.dwbh && b.djbh == e.djbh && b.djbh == djbh && d.spid == e.spid && d.pihao == e.pihao).Where((a, b, c, d, e) => d.is_th == "否" && e.is_th == "否").In(a => a.djbh, shtxdjbh).GroupBy((a, b, c) => new { a.wzjl, a.phurl, b.djbh, c.dwmch }).
                        Select<AutoPrintResult>((a, b, c) => new AutoPrintResult() { wzlj = a.wzjl, phurl = a.phurl, spbh = "", dwmch = c.dwmch, ckdjbh = b.djbh, shengccj = "", spmch = "" }).ToList();

                    // Receipt addresses use the "shtxPic/" folder under the same ReturnIp prefix.
                    string shtxWeb = string.Concat(modelHelper.ReturnIp(), "shtxPic/");       // 替代前缀
                    foreach (var item2 in shtx)
                    {

                        // 保存水印图片
                        var path = modelHelper.ReturnPath(item2.wzlj);
                        if (File.Exists(path))
                        {
                            Image im = Image.FromFile(path, true);          //从图像文件创建新Image.
                            // Receipts use the shtx picture type, so AddWaterPic can treat them
                            // apart from reports and invoices.
                            try { yzHelper.AddWaterPic(im, EPictureType.shtx, item2.phurl, isyz=="Y"); }
                            finally { im.Dispose(); }
                        }
                        item2.wzlj = string.Concat(shtxWeb, item2.phurl);

                        result.Add(item2);
                    }

                    #endregion
                    break;
                // Enum values other than the three handled kinds add nothing to the result.
                default:
                    break;
            }
        }
        // The list is returned as object, so callers must cast it to read the records.
        return result;
    }
    #endregion

    #region 出库单图片状态修改
    /// <summary>
    ///  修改title状态
    /// </summary>
    public bool ChangZT(string djbh)
    {
        // Marks every header row with this order number as finished ("完").
        var sql = new SqlHelper();

        // The lambda in UpdateColumns is read as an assignment of "完" to iswc, not as a
        // comparison.
        var i = sql.Helper.Updateable<Models.pf_ckhz>().
                             UpdateColumns(a => a.iswc == "完").
                             Where(a => a.djbh == djbh).
                             ExecuteCommand();
        // True when at least one row was updated; an unknown order number updates nothing and
        // gives false.
        if (i > 0)
        {
            return true;
        }

        return false;
    }
    #endregion

}
