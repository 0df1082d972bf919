/*
 * Provides paged searches over products with their batches and over outbound document headers, and
 * adds to each result row a count of attached images. Each method creates a new SqlHelper and runs
 * a paged SqlSugar query that writes the full match count into total. It then runs a second query
 * limited to the keys on that page and counts the images per row in memory. The four regions share
 * this pattern and differ mainly in which image table they read: sphwimg, fapiaoimg, T_Shtximg or
 * spimg.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using SqlSugar;
using Models;
using System.Linq.Expressions;

/// <summary>
/// Holds no fields, so calls share no state and may be made in any order.
/// </summary>
public  class ThirdRequestData
{
    #region 增减变动查询
    /// <summary>
    /// Matches spmch as a substring of either zjm or spmch, shengccj as a substring of shengccj,
    /// and pihao as a substring of the batch's pihao2; pageIndex and pageSize choose the page and
    /// total receives the count of all matching rows.
    /// </summary>
    public object GetZjbgSp(string spmch, string pihao,string shengccj, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        // The left join yields one row per product and batch, so a product with three batches can
        // fill three rows of the page.
        var list = client.Queryable<spkfk, sphwph>((d, e) => new object[] { JoinType.Left, d.spid == e.spid })
            .Where((d, e) =>(d.zjm.Contains(spmch) || d.spmch.Contains(spmch)) && d.shengccj.Contains(shengccj)&&e.pihao2.Contains(pihao))
            .Select((d, e) => new { d.spid, d.spbh, d.spmch, d.shpgg, d.shengccj, d.pizhwh, d.dw, e.pihao, e.pihao2 }
            ).ToPageList(pageIndex, pageSize, ref total);
        // These key lists cover only the current page; their Contains calls become IN filters,
        // keeping the image query as small as the page.
        var spidList = list.Select(d => d.spid);
        var pihaoList = list.Select(d => d.pihao2);
        // Because spid and spph are filtered independently, an image can match a spid from one row
        // and a batch from another; the per-row count below pairs them exactly.
        var imgList=helper.Helper.Queryable<sphwimg>().Where(d=>spidList.Contains(d.spid)&&pihaoList.Contains(d.spph)).ToList();
        // Both sides are trimmed before comparing, so padded keys still match. For example, row
        // (A01, B7) with images (A01, B7), (A01, B7) and (A01, B8) gets imgnum 2.
        return list.Select(d => new
        {
            spid = d.spid.Trim(),
            spbh=d.spbh.Trim(),
            spmch = d.spmch.Trim(),
            shpgg = d.shpgg.Trim(),
            shengccj = d.shengccj.Trim(),
            pizhwh=d.pizhwh.Trim(),
            dw=d.dw.Trim(),
            pihao=d.pihao.Trim(),
            pihao2=d.pihao2.Trim(),
            imgnum=imgList.Count(s=>s.spid.Trim() == d.spid.Trim() && s.spph.Trim()==d.pihao2.Trim())
        }).ToList();
    }
    /// <summary>
    /// Pages pf_ckhz headers of one dwbh whose djbh contains the given text and whose rq lies
    /// between start and end; the left join to mchk supplies dwmch.
    /// </summary>
    public object GetZjbgDjbh(string djbh, string start, string end, string dwbh, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<pf_ckhz,mchk>((d, e) => new object[] { JoinType.Left, d.dwbh == e.dwbh })
            .Where(d =>d.dwbh==dwbh && d.djbh.Contains(djbh) && SqlFunc.Between(d.rq, start, end))
            .Select((d, e) => new { d.djbh, d.djbs, d.rq, d.ywy, d.bm, e.dwmch }
            ).ToPageList(pageIndex, pageSize, ref total);
        // Limits the image lookup to the documents shown on this page.
        var djbhList = list.Select(d => d.djbh);
        // The inner join pairs the outbound detail lines of the page's documents with their images:
        // each image of a line's product and batch adds a row tagged with its document number, and
        // imgnum counts those rows per document.
        var imgList =helper.Helper.Queryable<sphwimg,pf_ckmx>((d,e)=>new object[] { JoinType.Inner, d.spid==e.spid&&d.spph==e.pihao2 }).Where((d,e)=>djbhList.Contains(e.djbh)).Select((d,e)=>new { d.phurl, e.djbh }).ToList();
        // A document with two detail lines, each having two images for its product and batch, gets
        // imgnum 4.
        return list.Select(d => new
        {
            djbh = d.djbh.Trim(),
            djbs = d.djbs.Trim(),
            rq=d.rq.Trim(),
            ywy=d.ywy.Trim(),
            bm=d.bm.Trim(),
            dwmch=d.dwmch.Trim(),
            imgnum = imgList.Count(s => s.djbh.Trim()==d.djbh.Trim())
        }).ToList();
    }
    #endregion 

    #region 发票对账
    /// <summary>
    /// Follows the same steps as GetZjbgSp, but it filters batches on pihao rather than pihao2 and
    /// counts fapiaoimg rows matched on spid and pihao.
    /// </summary>
    public object GetFpSp(string spmch, string pihao, string shengccj, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<spkfk, sphwph>((d, e) => new object[] { JoinType.Left, d.spid == e.spid })
            .Where((d, e) => (d.zjm.Contains(spmch) || d.spmch.Contains(spmch)) && d.shengccj.Contains(shengccj) && e.pihao.Contains(pihao))
            .Select((d, e) => new { d.spid, d.spbh, d.spmch, d.shpgg, d.shengccj, d.pizhwh, d.dw, e.pihao, e.pihao2 }
            ).ToPageList(pageIndex, pageSize, ref total);
        var spidList = list.Select(d => d.spid);
        // The batch keys here are pihao, which match the pihao column of fapiaoimg.
        var pihaoList = list.Select(d => d.pihao);
        var imgList = helper.Helper.Queryable<fapiaoimg>().Where(d => spidList.Contains(d.spid) && pihaoList.Contains(d.pihao)).ToList();
        return list.Select(d => new
        {
            spid = d.spid.Trim(),
            spbh = d.spbh.Trim(),
            spmch = d.spmch.Trim(),
            shpgg = d.shpgg.Trim(),
            shengccj = d.shengccj.Trim(),
            pizhwh = d.pizhwh.Trim(),
            dw = d.dw.Trim(),
            pihao = d.pihao.Trim(),
            pihao2 = d.pihao2.Trim(),
            imgnum = imgList.Count(s => s.spid.Trim() == d.spid.Trim() && s.pihao.Trim() == d.pihao.Trim())
        }).ToList();
    }
    /// <summary>
    /// Runs the same header query as GetZjbgDjbh; images come from fapiaoimg joined to pf_ckmx on
    /// spid and pihao.
    /// </summary>
    public object GetFpDjbh(string djbh, string start, string end, string dwbh, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<pf_ckhz, mchk>((d, e) => new object[] { JoinType.Left, d.dwbh == e.dwbh })
            .Where(d => d.dwbh == dwbh && d.djbh.Contains(djbh) && SqlFunc.Between(d.rq, start, end))
            .Select((d, e) => new { d.djbh, d.djbs, d.rq, d.ywy, d.bm, e.dwmch }
            ).ToPageList(pageIndex, pageSize, ref total);
        var djbhList = list.Select(d => d.djbh);
        // The inner join keeps only images whose product and batch appear on a detail line of one
        // of the page's documents.
        var imgList = helper.Helper.Queryable<fapiaoimg, pf_ckmx>((d, e) => new object[] { JoinType.Inner, d.spid == e.spid && d.pihao == e.pihao }).Where((d, e) => djbhList.Contains(e.djbh)).Select((d, e) => new { d.phurl, e.djbh }).ToList();
        return list.Select(d => new
        {
            djbh = d.djbh.Trim(),
            djbs = d.djbs.Trim(),
            rq = d.rq.Trim(),
            ywy = d.ywy.Trim(),
            bm = d.bm.Trim(),
            dwmch = d.dwmch.Trim(),
            imgnum = imgList.Count(s => s.djbh.Trim() == d.djbh.Trim())
        }).ToList();
    }

    #endregion

    #region 退货单据审核
    /// <summary>
    /// Filters batches on pihao2, as GetZjbgSp does, but collects the image keys from pihao and
    /// counts T_Shtximg rows matched on spid and pihao.
    /// </summary>
    public object GetShtxSp(string spmch, string pihao, string shengccj, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<spkfk, sphwph>((d, e) => new object[] { JoinType.Left, d.spid == e.spid })
            .Where((d, e) => (d.zjm.Contains(spmch) || d.spmch.Contains(spmch)) && d.shengccj.Contains(shengccj) && e.pihao2.Contains(pihao))
            .Select((d, e) => new { d.spid, d.spbh, d.spmch, d.shpgg, d.shengccj, d.pizhwh, d.dw, e.pihao, e.pihao2 }
            ).ToPageList(pageIndex, pageSize, ref total);
        var spidList = list.Select(d => d.spid);
        var pihaoList = list.Select(d => d.pihao);
        var imgList = helper.Helper.Queryable<T_Shtximg>().Where(d => spidList.Contains(d.spid) && pihaoList.Contains(d.pihao)).ToList();
        return list.Select(d => new
        {
            spid = d.spid.Trim(),
            spbh = d.spbh.Trim(),
            spmch = d.spmch.Trim(),
            shpgg = d.shpgg.Trim(),
            shengccj = d.shengccj.Trim(),
            pizhwh = d.pizhwh.Trim(),
            dw = d.dw.Trim(),
            pihao = d.pihao.Trim(),
            pihao2 = d.pihao2.Trim(),
            imgnum = imgList.Count(s => s.spid.Trim() == d.spid.Trim() && s.pihao.Trim() == d.pihao.Trim())
        }).ToList();
    }
    /// <summary>
    /// Runs the same header query as the other document searches, with T_Shtximg as the image table
    /// joined to pf_ckmx on spid and pihao.
    /// </summary>
    public object GetShtxDjbh(string djbh, string start, string end, string dwbh, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<pf_ckhz, mchk>((d, e) => new object[] { JoinType.Left, d.dwbh == e.dwbh })
            .Where(d => d.dwbh == dwbh && d.djbh.Contains(djbh) && SqlFunc.Between(d.rq, start, end))
            .Select((d, e) => new { d.djbh, d.djbs, d.rq, d.ywy, d.bm, e.dwmch }
            ).ToPageList(pageIndex, pageSize, ref total);
        var djbhList = list.Select(d => d.djbh);
        var imgList = helper.Helper.Queryable<T_Shtximg, pf_ckmx>((d, e) => new object[] { JoinType.Inner, d.spid == e.spid && d.pihao == e.pihao }).Where((d, e) => djbhList.Contains(e.djbh)).Select((d, e) => new { d.phurl, e.djbh }).ToList();
        return list.Select(d => new
        {
            djbh = d.djbh.Trim(),
            djbs = d.djbs.Trim(),
            rq = d.rq.Trim(),
            ywy = d.ywy.Trim(),
            bm = d.bm.Trim(),
            dwmch = d.dwmch.Trim(),
            imgnum = imgList.Count(s => s.djbh.Trim() == d.djbh.Trim())
        }).ToList();
    }
    #endregion

    #region 商品使用
    /// <summary>
    /// Grouping merges join rows that share a product and a pihao2, so the page and total count
    /// distinct pairs rather than raw batch rows.
    /// </summary>
    public object GetSpsySp(string spmch, string pihao, string shengccj, int pageIndex, int pageSize, ref int total)
    {
        var helper = new SqlHelper();
        var client = helper.Helper;
        var list = client.Queryable<spkfk, sphwph>((d, e) => new object[] { JoinType.Left, d.spid == e.spid })
            .Where((d, e) => (d.zjm.Contains(spmch) || d.spmch.Contains(spmch)) && d.shengccj.Contains(shengccj) && e.pihao2.Contains(pihao))
            .GroupBy((d,e)=>new { d.spid, d.spbh, d.spmch, d.shpgg, d.shengccj, d.pizhwh, d.dw, e.pihao2 })
            .Select((d, e) => new { d.spid, d.spbh, d.spmch, d.shpgg, d.shengccj, d.pizhwh, d.dw, e.pihao2 })
            .ToPageList(pageIndex, pageSize, ref total);
        var spidList = list.Select(d => d.spid);
        // Images in spimg are matched on spid alone, so every batch row of the same product gets
        // the same imgnum.
        var imgList = helper.Helper.Queryable<spimg>().Where(d => spidList.Contains(d.spid)).ToList();
        // The grouped pihao2 is returned under the name pihao, and no pihao2 field appears in
        // these rows.
        return list.Select(d => new
        {
            spid = d.spid.Trim(),
            spbh = d.spbh.Trim(),
            spmch = d.spmch.Trim(),
            shpgg = d.shpgg.Trim(),
            shengccj = d.shengccj.Trim(),
            pizhwh = d.pizhwh.Trim(),
            dw = d.dw.Trim(),
            pihao = d.pihao2.Trim(),
            imgnum = imgList.Count(s => s.spid.Trim() == d.spid.Trim())
        }).ToList();
    }
    #endregion 
}
