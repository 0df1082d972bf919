/*
 * Serves upload-history lookups. Each of the five public methods reads one image table for a date
 * range, left-joins it to its master data, and returns an anonymous-typed list with the uploader's
 * name attached. When a keyword is given, the method first turns it into a list of keys with a
 * separate query, then limits the history query to those keys. Uploader names come from the whole
 * cb_User table, loaded into memory and matched by dzyid. The methods share no state: each opens
 * its own SqlHelper, reports through the out parameter msg, and on any exception logs it and
 * returns null.
 */
using Models;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Has no fields, so one instance can serve any number of calls in any order.
/// </summary>
public class RecordHis
{
    public RecordHis()
    {
    }

    /// <summary>
    /// Returns product history rows from sphwimg joined to spkfk, with spph and wzlj per row. start
    /// and end go unparsed into the database BETWEEN test on rq, which includes both ends.
    /// </summary>
    public object GetZjbgHis(string zjm, string sccj, string start, string end,out string msg)
    {
        try
        {
            SqlHelper sqlHelper = new SqlHelper();
            // Null here means no keyword was given, which selects the unfiltered branch below. A
            // keyword that matches no product leaves an empty but non-null list, so the filtered
            // branch still runs.
            List<string> spidList = null;
            //获取符合名称的商品列表
            if (!(string.IsNullOrWhiteSpace(zjm)&&string.IsNullOrWhiteSpace(sccj)))
            {
                // Runs only when at least one of zjm and sccj has text. The product must match zjm
                // by name or by zjm when zjm is given, and have sccj in shengccj when sccj is given.
                spidList = sqlHelper.Helper.Queryable<spkfk>().Where(d => (SqlFunc.IsNullOrEmpty(zjm) || d.spmch.Contains(zjm) || d.zjm.Contains(zjm)) && (SqlFunc.IsNullOrEmpty(sccj) || d.shengccj.Contains(sccj))).Select(d => d.spid).ToList();
            }
            // Loaded once per call so the per-row name lookups below run in memory instead of
            // querying once per row.
            var userList = sqlHelper.Helper.Queryable<cb_User>().ToList();//此处可能会有性能问题
            if (spidList == null)
            {
                msg = "查找成功！";
                // The left join keeps history rows whose spid has no spkfk match; their product
                // columns come back null.
                var list = sqlHelper.Helper.Queryable<sphwimg, spkfk>((a, b) => new object[] { JoinType.Left, a.spid == b.spid })
               .Where((a, b) =>SqlFunc.Between(a.rq, start,end)).Select((a, b) => new { a.rq, a.ontime, b.spmch, b.dw, b.shengccj, b.shpgg, b.shpchd, a.spid,a.spph, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                // This second, in-memory projection swaps dzyid for dzyname. A row whose dzyid
                // matches no user gets an empty dzyname instead of causing a null-reference error.
                return list.Select(a => new { a.rq, a.ontime, a.spmch, a.dw, a.shengccj, a.shpgg, a.shpchd, a.spid, a.spph, a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }
            else
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<sphwimg, spkfk>((a, b) => new object[] { JoinType.Left, a.spid == b.spid })
               .Where((a, b) => spidList.Contains(a.spid) && SqlFunc.Between(a.rq, start,end)).Select((a, b) => new { a.rq, a.ontime, b.spmch, b.dw, b.shengccj, b.shpgg, b.shpchd, a.spid, a.spph, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return list.Select(a => new { a.rq, a.ontime, a.spmch, a.dw, a.shengccj, a.shpgg, a.shpchd, a.spid, a.spph, a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }            
        }
        catch (Exception ex)
        {
            // Overwrites the success text already placed in msg, so callers see the exception
            // message together with a null result.
            msg = ex.Message;
            Log.Error("查看上传历史", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Invoice image history: fapiaoimg rows joined to the jh_rkhz header by djbh, then to mchk by
    /// dwbh for the unit name. Here zjm is treated as a fragment of djbh, not as a mnemonic code.
    /// </summary>
    public object GetFpHis(string zjm, string start, string end, out string msg)
    {
        try
        {
            SqlHelper sqlHelper = new SqlHelper();
            List<string> djbhList = null;
            if (!(string.IsNullOrWhiteSpace(zjm)))
            {
                // Collects every djbh that contains the fragment anywhere, e.g. "RK01" matches
                // both RK0105 and XRK012.
                djbhList = sqlHelper.Helper.Queryable<jh_rkhz>().Where(d => d.djbh.Contains(zjm)).Select(d => d.djbh).ToList();
            }
            var userList = sqlHelper.Helper.Queryable<cb_User>().ToList();//此处可能会有性能问题
            if (djbhList == null)
            {
                msg = "查找成功！";
                // Both joins are left joins chained through jh_rkhz, so an image whose djbh has no
                // header row also gets no dwmch.
                var list = sqlHelper.Helper.Queryable<fapiaoimg, jh_rkhz, mchk>((a, b, c) => new object[] { JoinType.Left, a.djbh == b.djbh, JoinType.Left, b.dwbh == c.dwbh })
               .Where((a, b, c) => SqlFunc.Between(a.rq, start, end)).Select((a, b, c) => new { a.rq,a.ontime,b.djbh,b.djbs,b.djlx,b.hsje,c.dwmch,a.wzjl, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                // Distinct compares the anonymous objects by all their property values. It drops
                // rows that are identical after projection, such as repeats the joins yield when
                // more than one jh_rkhz or mchk row matches.
                return
                list.Select(a => new { a.rq, a.ontime, a.djbh, a.dwmch, a.djbs, a.djlx, a.hsje, a.wzjl, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).Distinct().ToList();
            }
            else
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<fapiaoimg, jh_rkhz, mchk>((a, b, c) => new object[] { JoinType.Left, a.djbh == b.djbh, JoinType.Left, b.dwbh == c.dwbh })
               .Where((a, b, c) => djbhList.Contains(a.djbh) && SqlFunc.Between(a.rq, start, end)).Select((a, b, c) => new { a.rq, a.ontime, b.djbh, b.djbs, b.djlx, b.hsje, c.dwmch, a.wzjl, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return
                list.Select(a => new { a.rq, a.ontime, a.djbh, a.dwmch, a.djbs, a.djlx, a.hsje, a.wzjl, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).Distinct().ToList();
            }
        }
        catch (Exception ex)
        {
            msg = ex.Message;
            Log.Error("查看上传历史", ex.Message);
            return null;
        }
    }


    /// <summary>
    /// Same lookup, filter and output shape as GetFpHis, but over the T_Shtximg table.
    /// </summary>
    public object GetShtxHis(string zjm, string start, string end, out string msg)
    {
        try
        {
            SqlHelper sqlHelper = new SqlHelper();
            List<string> djbhList = null;
            if (!(string.IsNullOrWhiteSpace(zjm)))
            {
                djbhList = sqlHelper.Helper.Queryable<jh_rkhz>().Where(d => d.djbh.Contains(zjm)).Select(d => d.djbh).ToList();
            }
            var userList = sqlHelper.Helper.Queryable<cb_User>().ToList();//此处可能会有性能问题
            if (djbhList == null)
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<T_Shtximg, jh_rkhz, mchk>((a, b, c) => new object[] { JoinType.Left, a.djbh == b.djbh, JoinType.Left, b.dwbh == c.dwbh })
               .Where((a, b, c) => SqlFunc.Between(a.rq, start, end)).Select((a, b, c) => new { a.rq, a.ontime, b.djbh, b.djbs, b.djlx, b.hsje, c.dwmch, a.wzjl, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return
                list.Select(a => new { a.rq, a.ontime, a.djbh, a.dwmch, a.djbs, a.djlx, a.hsje, a.wzjl, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).Distinct().ToList();
            }
            else
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<T_Shtximg, jh_rkhz, mchk>((a, b, c) => new object[] { JoinType.Left, a.djbh == b.djbh, JoinType.Left, b.dwbh == c.dwbh })
               .Where((a, b, c) => djbhList.Contains(a.djbh) && SqlFunc.Between(a.rq, start, end)).Select((a, b, c) => new { a.rq, a.ontime, b.djbh, b.djbs, b.djlx, b.hsje, c.dwmch, a.wzjl, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return
                list.Select(a => new { a.rq, a.ontime, a.djbh, a.dwmch, a.djbs, a.djlx, a.hsje, a.wzjl, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).Distinct().ToList();
            }
        }
        catch (Exception ex)
        {
            msg = ex.Message;
            Log.Error("查看上传历史", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Same flow as GetZjbgHis, but over the spimg table; its rows carry no spph.
    /// </summary>
    public object GetSpsyHis(string zjm, string sccj,string start, string end, out string msg)
    {
        try
        {
            SqlHelper sqlHelper = new SqlHelper();
            List<string> spidList = null;
            //获取符合名称的商品列表
            if (!(string.IsNullOrWhiteSpace(zjm) && string.IsNullOrWhiteSpace(sccj)))
            {
                // Same keyword rule as GetZjbgHis: a given zjm must match spmch or zjm, and a
                // given sccj must appear in shengccj.
                spidList = sqlHelper.Helper.Queryable<spkfk>().Where(d => (SqlFunc.IsNullOrEmpty(zjm) || d.spmch.Contains(zjm) || d.zjm.Contains(zjm)) && (SqlFunc.IsNullOrEmpty(sccj) || d.shengccj.Contains(sccj))).Select(d => d.spid).ToList();
            }
            var userList = sqlHelper.Helper.Queryable<cb_User>().ToList();//此处可能会有性能问题
            if (spidList == null)
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<spimg, spkfk>((a, b) => new object[] { JoinType.Left, a.spid == b.spid })
               .Where((a, b) => SqlFunc.Between(a.rq, start, end)).Select((a, b) => new { a.rq, a.ontime, b.spmch, b.dw, b.shengccj, b.shpgg, b.shpchd, a.spid, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                // There is no Distinct here or in GetZjbgHis, so every matching image row is
                // returned even when two rows share all projected values.
                return list.Select(a => new { a.rq, a.ontime, a.spmch, a.dw, a.shengccj, a.shpgg, a.shpchd, a.spid, a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }
            else
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<spimg, spkfk>((a, b) => new object[] { JoinType.Left, a.spid == b.spid })
               .Where((a, b) => spidList.Contains(a.spid) && SqlFunc.Between(a.rq, start, end)).Select((a, b) => new { a.rq,a.ontime, b.spmch, b.dw, b.shengccj, b.shpgg, b.shpchd, a.spid, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return list.Select(a => new { a.rq, a.ontime, a.spmch, a.dw, a.shengccj, a.shpgg, a.shpchd, a.spid,a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }
        }
        catch (Exception ex)
        {
            msg = ex.Message;
            Log.Error("查看上传历史", ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Unit history: dwimg rows joined to mchk_hz by yjbh, returning the unit name, ywy, kehufl and
    /// kehulb.
    /// </summary>
    public object GetDwsyHis(string zjm, string start, string end,out string msg)
    {
        try
        {
            SqlHelper sqlHelper = new SqlHelper();
            List<string> dwList = null;
            if (!string.IsNullOrWhiteSpace(zjm))
            {
                // The keyword may hit either dwmch or zjm. The keys kept are yjbh values because
                // dwimg links to mchk_hz by yjbh.
                dwList = sqlHelper.Helper.Queryable<mchk_hz>().Where(d => d.dwmch.Contains(zjm)||d.zjm.Contains(zjm)).Select(d => d.yjbh).ToList();
            }
            var userList = sqlHelper.Helper.Queryable<cb_User>().ToList();//此处可能会有性能问题
            if (dwList == null)
            {
                msg = "查找成功！";
                // Sorts by rq and then by ontime, both descending, so rows with the same rq are
                // ordered by ontime.
                var list = sqlHelper.Helper.Queryable<dwimg, mchk_hz>((a, b) => new object[] { JoinType.Left, a.yjbh == b.yjbh })
               .Where((a, b) => SqlFunc.Between(a.rq, start, end)).Select((a, b) => new {a.rq,a.ontime, b.dwmch,b.ywy,b.kehufl,b.kehulb, b.yjbh, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return list.Select(a => new { a.rq, a.ontime, a.dwmch, a.yjbh, a.ywy, a.kehufl, a.kehulb, a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }
            else
            {
                msg = "查找成功！";
                var list = sqlHelper.Helper.Queryable<dwimg, mchk_hz>((a, b) => new object[] { JoinType.Left, a.yjbh == b.yjbh})
               .Where((a, b) => dwList.Contains(a.yjbh) && SqlFunc.Between(a.rq, start, end)).Select((a, b) => new { a.rq, a.ontime, b.dwmch, b.ywy, b.kehufl, b.kehulb, b.yjbh, a.wzlj, a.dzyid }).OrderBy("rq desc,ontime desc").ToList();
                return list.Select(a => new { a.rq, a.ontime, a.dwmch, a.yjbh, a.ywy, a.kehufl, a.kehulb, a.wzlj, dzyname = userList.FirstOrDefault(s => s.dzyid == a.dzyid) == null ? "" : userList.FirstOrDefault(s => s.dzyid == a.dzyid).dzyname }).ToList();
            }
        }
        catch (Exception ex)
        {
            // Every method logs under the same category text, so the log entry alone does not show
            // which history query failed.
            msg = ex.Message;
            Log.Error("查看上传历史", ex.Message);
            return null;
        }
    }
}
