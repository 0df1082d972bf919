/*
 * Looks up order headers and order detail rows, then looks up the picture records for up to three
 * picture kinds (EPicType.SuiHuoTongXing, FaPiao and ZhengJian). The picture methods take parallel
 * arrays in which index i of spidArr lines up with index i of piciArr or pihaoArr, and each index
 * gets its own query against the picture table for that kind. GetPic returns the matched records
 * grouped per index. ImportPic also opens each stored image file and passes it to
 * YinZhangHelper.AddWaterPic, then returns URLs instead of the stored records. ShowPic merges all
 * indexes into one list sorted by time. Each method creates its own SqlHelper, so calls share no
 * state and need no set order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Drawing;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib;
using SqlSugar;

public class GetAllTypePictureData
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of calls.
    /// </summary>
    public GetAllTypePictureData()
    {
    }
    /// <summary>
    /// Joins pf_ckhz to mchk on dwbh and keeps a row when the trimmed djbh or mchk.zjm contains the
    /// search text and rq lies between the two dates. It returns an anonymous-typed list, so
    /// callers only see it as object.
    /// </summary>
    public object GetDjbh(string djbh, string ksrq, string jsrq)
    {
        SqlHelper sqlHelper = new SqlHelper();
        // A blank start date becomes "2016-01-01" and a blank end date becomes today as
        // yyyy-MM-dd. With both blank, the range runs from 2016-01-01 to today. SQL BETWEEN
        // includes both ends.
        ksrq = string.IsNullOrWhiteSpace(ksrq) ? "2016-01-01" : ksrq;
        jsrq = string.IsNullOrWhiteSpace(jsrq) ? DateTime.Now.ToString("yyyy-MM-dd") : jsrq;
        var djList = sqlHelper.Helper.Queryable<Models.pf_ckhz, Models.mchk>((a, b) => a.dwbh == b.dwbh)
            .Where((a, b) => SqlFunc.Contains(a.djbh.Trim(), djbh) || SqlFunc.Contains(b.zjm, djbh))
            .Where((a, b) => SqlFunc.Between(a.rq, ksrq, jsrq))
            .Select((a, b) => new
            {
                a.djbh,
                a.rq,
                b.dwmch,
                a.bm,
                a.ywy,
                a.hsje,
                a.beizhu
            }).ToList();
        // The sort runs in memory after ToList, so dwmch is ordered by .NET's culture-aware string
        // comparison, not by the database collation.
        djList = djList.OrderBy(a => a.dwmch).ToList();
        return djList;
    }
    /// <summary>
    /// Joins spkfk to pf_ckmx on spid and filters on is_th equal to "否", a pihao2 fragment, a maker
    /// fragment and a goods fragment matched against zjm or spmch. Grouping on the five selected
    /// columns leaves one row per product and pihao2 pair, and Take(1000) caps the rows the
    /// database returns.
    /// </summary>
    public object GetMessage(string pihao, string shengccj, string goods)
    {
        SqlHelper sqlHelper = new SqlHelper();
        var goodsList = sqlHelper.Helper.Queryable<Models.spkfk, Models.pf_ckmx>((a, b) => a.spid == b.spid).Where((a, b) => b.is_th == "否" && b.pihao2.Contains(pihao) && a.shengccj.Contains(shengccj) && (a.zjm.Contains(goods) || a.spmch.Contains(goods)))
            .GroupBy((a, b) => new
            {
                spid = a.spid,
                spbh = a.spbh,
                spmch = a.spmch,
                shengccj = a.shengccj,
                pihao2 = b.pihao2
            }).Select((a, b) => new
            {
                spid = a.spid,
                spbh = a.spbh,
                spmch = a.spmch,
                shengccj = a.shengccj,
                pihao2 = b.pihao2
            }).Take(1000).ToList();
        return goodsList;
    }
    /// <summary>
    /// Picks one of two searches. Only an exactly empty djbh gives the product search, so
    /// whitespace counts as a document filter. The djbh branch ignores shengccj and goods and has
    /// no row cap. Both branches return the same shape.
    /// </summary>
    public object GetOrderMX(string djbh, string pihao, string shengccj, string goods)
    {
        SqlHelper sqlHelper = new SqlHelper();
        if (djbh != "")
        {
            // spid and pici are trimmed here, which matters because the picture methods compare
            // them to picture-table columns by exact equality. The output field pihao carries
            // pihao2, while pici carries the trimmed pihao column.
            var orderMX = sqlHelper.Helper.Queryable<Models.pf_ckmx, Models.spkfk>((a, b) => new object[] { JoinType.Inner, a.spid == b.spid })
           .Where((a, b) => a.is_th == "否" && a.djbh.Contains(djbh) && a.pihao.Contains(pihao))
           .Select((a, b) => new
           {
               spbh = b.spbh,
               spmch = b.spmch,
               shpgg = b.shpgg,
               shengccj = b.shengccj,
               dw = b.dw,
               shl = a.shl,
               pici = a.pihao.Trim(),
               hshj = a.hshj,
               hsje = a.hsje,
               spid = a.spid.Trim(),
               djbh = a.djbh,
               dj_sn = a.dj_sn,
               pihao = a.pihao2,
               ypfl = b.ypfl,
           }).ToList();
            return orderMX;
        }
        else
        {
            // This product search keeps only rows whose is_th is "否" and caps the result at 1000
            // rows.
            var orderMX = sqlHelper.Helper.Queryable<Models.pf_ckmx, Models.spkfk>((a, b) => new object[] { JoinType.Inner, a.spid == b.spid })
           .Where((a, b) => a.is_th == "否" && a.pihao.Contains(pihao) && b.shengccj.Contains(shengccj) && (b.spmch.Contains(goods) || b.zjm.Contains(goods)))
           .Select((a, b) => new
           {
               spbh = b.spbh,
               spmch = b.spmch,
               shpgg = b.shpgg,
               shengccj = b.shengccj,
               dw = b.dw,
               shl = a.shl,
               pici = a.pihao.Trim(),
               hshj = a.hshj,
               hsje = a.hsje,
               spid = a.spid.Trim(),
               djbh = a.djbh,
               dj_sn = a.dj_sn,
               pihao = a.pihao2,
               ypfl = b.ypfl,
           }).Take(1000).ToList();
            return orderMX;
        }
    }
    /// <summary>
    /// Each kind in flbhList runs its own loop, and each loop reads its length from a different
    /// array: djbhArr for SuiHuoTongXing, piciArr for FaPiao and pihaoArr for ZhengJian. spidArr
    /// must be at least that long, or the IndexOutOfRangeException is caught and the method returns
    /// null. Only the length of djbhArr is used, never its values. A kind listed twice adds a
    /// second set of entries. The result is a PictureCount whose lists hold one PictrueHelper per
    /// index, carrying the matched records and their count.
    /// </summary>
    public object GetPic(string[] djbhArr, string[] spidArr, string[] piciArr, string[] pihaoArr, List<EPicType> flbhList, out string msg)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<PictrueHelper<Models.fapiaoimg>> listFpPic = new List<PictrueHelper<Models.fapiaoimg>>();
        List<PictrueHelper<Models.T_Shtximg>> listShtx = new List<PictrueHelper<Models.T_Shtximg>>();
        List<PictrueHelper<Models.sphwimg>> listZjbg = new List<PictrueHelper<Models.sphwimg>>();
        PictureCount pictureCount = new PictureCount();
        try
        {
            foreach (var item in flbhList)
            {
                //随货同行
                if (item == EPicType.SuiHuoTongXing)
                {
                    for (int i = 0; i < djbhArr.Length; i++)
                    {
                        // Only this branch trims spid and pici. The FaPiao and ZhengJian branches
                        // compare the raw array values.
                        var spID = spidArr[i].Trim();
                        var pici = piciArr[i].Trim();
                        PictrueHelper<Models.T_Shtximg> picSource = new PictrueHelper<Models.T_Shtximg>();
                        List<Models.T_Shtximg> picInfo = sqlHelper.Helper.Queryable<Models.T_Shtximg>().Where(d => d.spid == spID && d.pihao == pici).ToList();
                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listShtx.Add(picSource);
                    }
                }
                //发票图片
                if (item == EPicType.FaPiao)
                {
                    for (int i = 0; i < piciArr.Length; i++)
                    {
                        var spID = spidArr[i];
                        var pici = piciArr[i];
                        PictrueHelper<Models.fapiaoimg> picSource = new PictrueHelper<Models.fapiaoimg>();
                        List<Models.fapiaoimg> picInfo = sqlHelper.Helper.Queryable<Models.fapiaoimg>().Where(a => a.spid == spID && a.pihao == pici).ToList();
                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listFpPic.Add(picSource);
                    }
                }
                //证件报告
                if (item == EPicType.ZhengJian)
                {
                    for (int i = 0; i < pihaoArr.Length; i++)
                    {
                        var spID = spidArr[i];
                        var pihao = pihaoArr[i];
                        PictrueHelper<Models.sphwimg> picSource = new PictrueHelper<Models.sphwimg>();
                        List<Models.sphwimg> picInfo = sqlHelper.Helper.Queryable<Models.sphwimg>().Where(a => a.spid == spID && a.spph == pihao).ToList();
                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listZjbg.Add(picSource);
                    }
                }
            }
            // msg is empty on success. Callers can tell failure apart by the null return value.
            msg = "";
            pictureCount.FaPiao = listFpPic;
            pictureCount.SuiHuo = listShtx;
            pictureCount.Zjbg = listZjbg;
            return pictureCount;

        }
        catch (Exception ex)
        {
            // Any exception discards the partly filled lists. Only the message is logged, not the
            // stack trace.
            Log.Error("获取图片", ex.Message);
            msg = "获取图片失败" + ex.Message;
            return null;
        }


    }
    /// <summary>
    /// Runs the same per-index lookups as GetPic and also touches the files on disk. For each
    /// record it maps the stored path through ReturnPath, opens the file and calls AddWaterPic with
    /// the kind, phurl and a flag. The flag is true only when isYz is exactly "Y", so "y", null or
    /// anything else gives false. Each returned record is a new object holding only a URL.
    /// </summary>
    public object ImportPic(string[] djbhArr, string[] spidArr, string[] piciArr, string[] pihaoArr, List<EPicType> flbhList, string isYz, out string msg)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<PictrueHelper<Models.fapiaoimg>> listFpPic = new List<PictrueHelper<Models.fapiaoimg>>();
        List<PictrueHelper<Models.T_Shtximg>> listShtx = new List<PictrueHelper<Models.T_Shtximg>>();
        List<PictrueHelper<Models.sphwimg>> listZjbg = new List<PictrueHelper<Models.sphwimg>>();
        PictureCount pictureCount = new PictureCount();
        try
        {
            foreach (var item in flbhList)
            {
                //随货同行
                if (item == EPicType.SuiHuoTongXing)
                {
                    for (int i = 0; i < djbhArr.Length; i++)
                    {
                        var spID = spidArr[i].Trim();
                        var pici = piciArr[i].Trim();
                        PictrueHelper<Models.T_Shtximg> picSource = new PictrueHelper<Models.T_Shtximg>();
                        List<Models.T_Shtximg> picInfo = sqlHelper.Helper.Queryable<Models.T_Shtximg>().Where(d => d.spid == spID && d.pihao == pici).ToList();
                        #region 验证


                        // New helper instances are created for every index, so nothing carries
                        // over between rows.
                        YinZhangHelper yinZhangHelper = new YinZhangHelper();
                        //得到网站img地址            
                        GetModelHelper helper = new GetModelHelper();
                        string strMapPath;
                        Image img;
                        foreach (Models.T_Shtximg model in picInfo)
                        {
                            strMapPath = helper.ReturnPath(model.wzjl);  //实际文件位置
                            // A record whose file is missing is skipped for AddWaterPic but still
                            // appears in the returned list.
                            if (File.Exists(strMapPath))
                            {
                                // Image.FromFile keeps the file locked until the image is
                                // disposed. The finally block releases it even if AddWaterPic
                                // throws, and that exception then reaches the outer catch and ends
                                // the whole call.
                                img = Image.FromFile(strMapPath, true);
                                try { yinZhangHelper.AddWaterPic(img, EPictureType.shtx, model.phurl, isYz == "Y"); }
                                finally { img.Dispose(); }
                            }
                        }
                        #endregion

                        GetModelHelper helpers = new GetModelHelper();
                        var ip = helpers.ReturnIp();
                        ip += "shtxPic/";
                        // The returned objects set only wzjl, and every other property keeps its
                        // default. If ReturnIp gives R and phurl is "a.jpg", then wzjl becomes R +
                        // "shtxPic/a.jpg". The count below is taken after this projection and
                        // equals the number of query rows.
                        picInfo = (from a in picInfo select new Models.T_Shtximg { wzjl = ip + a.phurl }).ToList();


                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listShtx.Add(picSource);
                    }
                }
                //发票图片
                if (item == EPicType.FaPiao)
                {
                    for (int i = 0; i < piciArr.Length; i++)
                    {
                        var spID = spidArr[i];
                        // The variable is named pihao here but holds piciArr[i], and it is matched
                        // against fapiaoimg.pihao, the same column GetPic uses.
                        var pihao = piciArr[i];
                        PictrueHelper<Models.fapiaoimg> picSource = new PictrueHelper<Models.fapiaoimg>();
                        List<Models.fapiaoimg> picInfo = sqlHelper.Helper.Queryable<Models.fapiaoimg>().Where(a => a.spid == spID && a.pihao == pihao).ToList();

                        #region 验证

                        YinZhangHelper yinZhangHelper = new YinZhangHelper();
                        GetModelHelper modelHelper = new GetModelHelper();
                        string strMapPath;
                        Image img;

                        foreach (Models.fapiaoimg model in picInfo)
                        {
                            strMapPath = modelHelper.ReturnPath(model.wzjl);  //实际文件位置
                            if (File.Exists(strMapPath))
                            {
                                img = Image.FromFile(strMapPath, true);

                                try { yinZhangHelper.AddWaterPic(img, EPictureType.fp, model.phurl, isYz == "Y"); }
                                finally { img.Dispose(); }
                            }
                        }
                        #endregion

                        GetModelHelper helpers = new GetModelHelper();
                        var ip = helpers.ReturnIp();
                        ip += "fpPic/";
                        // Distinct compares the new fapiaoimg objects using whatever equality that
                        // type defines. Count is taken after Distinct, so it can be smaller than
                        // the number of query rows if entries are merged.
                        picInfo = (from a in picInfo select new Models.fapiaoimg { wzjl = ip + a.phurl }).Distinct().ToList();

                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listFpPic.Add(picSource);
                    }
                }
                //证件报告
                if (item == EPicType.ZhengJian)
                {
                    for (int i = 0; i < pihaoArr.Length; i++)
                    {
                        var spID = spidArr[i];
                        var pihao = pihaoArr[i];
                        PictrueHelper<Models.sphwimg> picSource = new PictrueHelper<Models.sphwimg>();
                        List<Models.sphwimg> picInfo = sqlHelper.Helper.Queryable<Models.sphwimg>().Where(a => a.spid == spID && a.spph == pihao).ToList();

                        #region 验证

                        YinZhangHelper yinZhangHelper = new YinZhangHelper();
                        GetModelHelper modelHelper = new GetModelHelper();
                        string strMapPath;
                        Image img;

                        foreach (Models.sphwimg model in picInfo)
                        {
                            // sphwimg stores its path in wzlj, not wzjl, and is matched on spph
                            // against pihaoArr.
                            strMapPath = modelHelper.ReturnPath(model.wzlj);  //实际文件位置
                            if (File.Exists(strMapPath))
                            {
                                img = Image.FromFile(strMapPath, true);

                                try { yinZhangHelper.AddWaterPic(img, EPictureType.zjbg, model.phurl, isYz == "Y"); }
                                finally { img.Dispose(); }
                            }
                        }
                        #endregion
                        GetModelHelper helpers = new GetModelHelper();
                        var ip = helpers.ReturnIp();
                        ip += "zjbgPic/";
                        // The URL is built the same way as in the other branches, but in the
                        // "zjbgPic/" folder, and only wzlj is set.
                        picInfo = (from a in picInfo select new Models.sphwimg { wzlj = ip + a.phurl }).ToList();

                        picSource.Count = picInfo.Count;
                        picSource.Source = picInfo;
                        listZjbg.Add(picSource);
                    }
                }
            }
            msg = "";
            pictureCount.FaPiao = listFpPic;
            pictureCount.SuiHuo = listShtx;
            pictureCount.Zjbg = listZjbg;
            return pictureCount;

        }
        catch (Exception ex)
        {
            // Unlike GetPic, the stack trace is logged as well, which helps find which file or
            // query failed.
            Log.Error("获取图片", ex.Message + ex.StackTrace);
            msg = "获取图片失败" + ex.Message;
            return null;
        }


    }
    /// <summary>
    /// Returns one kind's records as PicturePath items whose Url is the stored wzjl or wzlj, unlike
    /// ImportPic, which builds URLs from ReturnIp. The SuiHuoTongXing and ZhengJian loops run over
    /// spidArr.Length, and FaPiao runs over djbhArr.Length. No values are trimmed. There is no
    /// try/catch, so database or index errors reach the caller.
    /// </summary>
    public object ShowPic(string[] djbhArr, string[] spidArr, string[] piciArr, string[] pihaoArr, EPicType flbh)
    {
        SqlHelper sqlHelper = new SqlHelper();

        if (flbh == EPicType.SuiHuoTongXing)
        {

            List<PicturePath> url = new List<PicturePath>();
            for (int i = 0; i < spidArr.Length; i++)
            {
                var spId = spidArr[i];
                var pici = piciArr[i];
                //随货同行
                List<PicturePath> res2 = sqlHelper.Helper.Queryable<Models.T_Shtximg>().Where(d => d.spid == spId && d.pihao == pici)
                    .Select(a => new PicturePath
                    {
                        Url = a.wzjl,
                        rq = a.rq,
                        ontime = a.ontime,
                    }).ToList();
                url.AddRange(res2);
            }
            // OrderByDescending returns a lazy ordered sequence over the merged list, with the
            // newest ontime first across all indexes. The sort is stable, so equal times keep
            // their query order.
            return url.OrderByDescending(d => d.ontime);
        }
        if (flbh == EPicType.FaPiao)
        {
            List<PicturePath> url = new List<PicturePath>();
            for (int i = 0; i < djbhArr.Length; i++)
            {
                var pici = piciArr[i];
                var spId = spidArr[i];

                List<PicturePath> res = sqlHelper.Helper.Queryable<Models.fapiaoimg>().Where(a => a.pihao == pici && a.spid == spId)
                    .Select(a => new PicturePath
                    {
                        Url = a.wzjl,
                        rq = a.rq,
                        ontime = a.ontime,

                    }).ToList();
                url.AddRange(res);
            }
            // The FaPiao list is sorted the same way, newest ontime first across all indexes.
            return url.OrderByDescending(d => d.ontime);
        }
        if (flbh == EPicType.ZhengJian)
        {
            List<PicturePath> url = new List<PicturePath>();
            for (int i = 0; i < spidArr.Length; i++)
            {
                var spId = spidArr[i];
                var pihao = pihaoArr[i];
                //证件报告
                List<PicturePath> res = sqlHelper.Helper.Queryable<Models.sphwimg>().Where(a => a.spid == spId && a.spph == pihao)
                    .Select(a => new PicturePath
                    {
                        Url = a.wzlj,
                        rq = a.rq,
                        ontime = a.ontime,

                    }).ToList();
                url.AddRange(res);
            }
            return url.OrderByDescending(d => d.ontime);
        }
        // A kind other than the three handled ones returns null and runs no query.
        return null;

    }

}
