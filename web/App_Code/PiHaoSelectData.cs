/*
 * Serves the batch-number screens: it searches goods-receipt headers and their detail lines, finds
 * products by keyword and batch, lists a product's batches with image counts, and manages the
 * batch images on disk and in the database. Each data method creates its own SqlHelper and runs
 * SqlSugar queries on it, so the class keeps no state between calls. Image upload and delete keep
 * the product's is_sm and is_smwc flags in step with the sphwimg rows. UpdateMxState rolls a
 * detail line's is_sc upload state up into its receipt header, and UpdateHzState sets the header
 * directly.
 */
using System;
using System.Linq;
using Models;
using SqlSugar;
using System.IO;
using System.Drawing;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Data;
using System.Web;

public class PiHaoSelectData
{
    public PiHaoSelectData()
    {
    }

    /// <summary>
    /// Searches receipt headers in a date range whose document number contains djbh and whose
    /// supplier code, zjm or supplier name contains zjm. The left join keeps the header columns
    /// even without a supplier row, but the supplier filter in the Where clause then needs sc
    /// values to match.
    /// </summary>
    public object GetPiHao(string djbh,string zjm,string startTime,string endTime)
    {
        SqlHelper helper = new SqlHelper();
        var list= helper.Helper.Queryable<jh_rkhz, mchk>((st, sc) => new object[] { 
            JoinType.Left, st.dwbh ==sc.dwbh 
        })
        .Where((st, sc) => SqlFunc.Between(st.rq, startTime, endTime) && st.djbh.Contains(djbh) && ((sc.dwbh.Contains(zjm) || sc.zjm.Contains(zjm)) || (sc.dwmch.Contains(zjm))))
        .OrderBy((st, sc) => st.rq, OrderByType.Desc)
        .OrderBy((st, sc) => st.djbh, OrderByType.Desc)
        .OrderBy((st, sc) => sc.dwmch, OrderByType.Asc)
        .Select((st, sc) => new { djbh = st.djbh, rq = st.rq, dwmch = sc.dwmch, is_sc = st.is_sc }).ToList();
        return list;
    }

    /// <summary>
    /// Lists the non-returned lines of one receipt together with their product details. Although
    /// the join is a right join, the filter on a.djbh and a.is_th only passes rows that have a
    /// matching detail row.
    /// </summary>
    public object GetPiHaoMx(string djbh)
    {
        SqlHelper helper = new SqlHelper();
        var list = helper.Helper.Queryable<jh_rkmx, spkfk>((a, b) => new object[] { 
            JoinType.Right, a.spid ==b.spid 
        })
        .Where((a, b) =>  a.djbh==djbh && a.is_th=="否")
        .OrderBy((a, b) => a.rq, OrderByType.Desc)
        .Select((a, b) => new
        {
            spid=a.spid,
            dj_sn=a.dj_sn,
            spbh=b.spbh,
            spmch=b.spmch,
            shpgg=b.shpgg,
            shengccj=b.shengccj,
            pizhwh=b.pizhwh,
            dw=b.dw,
            is_sm=b.is_sm,
            is_smwc=b.is_smwc,
            is_sc=a.is_sc
        }).ToList();
        return list;
    }

    /// <summary>
    /// Finds products whose zjm, code or name contains zjm and that have at least one batch
    /// containing pihao. Grouping by all product columns collapses the several matching batches of
    /// one product into a single row.
    /// </summary>
    public object PihaoJianSuo(string zjm,string pihao)
    {
        SqlHelper helper = new SqlHelper();
        var list = helper.Helper.Queryable<spkfk, sphwph>((a, b) => new object[] { 
            JoinType.Inner,a.spid==b.spid
        }).Where((a, b) => 
            ((((((a.zjm.Contains(zjm) || a.spbh.Contains(zjm)) || a.spmch.Contains(zjm))) && b.pihao.Contains(pihao))))
        ).OrderBy((a, b) => a.spid, OrderByType.Desc)
        .GroupBy((a, b) => new
        {
             spid=a.spid,
            spbh = a.spbh,
            is_sm = a.is_sm,
            is_smwc = a.is_smwc,
            spmch = a.spmch,
            dw = a.dw,
            shpgg = a.shpgg,
            shengccj = a.shengccj,
            pizhwh = a.pizhwh,
        })
        .Select((a, b) => new
        {           
            spid = a.spid,
            spbh = a.spbh,
            is_sm = a.is_sm,
            is_smwc = a.is_smwc,
            spmch = a.spmch,
            dw = a.dw,
            shpgg = a.shpgg,
            shengccj = a.shengccj,
            pizhwh = a.pizhwh
        }).ToList();
        return list;

    }

    /// <summary>
    /// Lists the distinct batches of one product with their supplier name and image count. With a
    /// blank djbh, every matching batch of the product is read. Otherwise only batches joined to
    /// lines of that receipt on both pihao and pihao2 are kept.
    /// </summary>
    public object GetPiHaoMsg(string spid,string pihao,string djbh)
    {
        SqlHelper helper = new SqlHelper();
        var batchList = string.IsNullOrWhiteSpace(djbh) ? helper.Helper.Queryable<sphwph>()
        .Where(d => d.spid == spid && d.pihao != "" && d.pihao2.Contains(pihao))
        .OrderBy(d => d.rq, OrderByType.Desc).ToList() 
        : helper.Helper.Queryable<sphwph, jh_rkmx>((d, e) => new object[] { 
                JoinType.Left, d.pihao==e.pihao && d.pihao2==e.pihao2
            })
            .Where((d, e) => d.spid == spid && d.pihao != "" && d.pihao2.Contains(pihao) && e.djbh == djbh)
            .Select((d, e) => new sphwph
            {
                pihao = d.pihao,
                pihao2=d.pihao2,
                refdwbh=d.refdwbh,
                rq=d.rq,
                shl=d.shl,
                spid=d.spid,
                hw=d.hw
            })
            .OrderBy(d => d.rq, OrderByType.Desc).ToList();

        // Loads all images of the product once, so each batch can be counted in memory instead of
        // queried per batch.
        var imgList = helper.Helper.Queryable<sphwimg>().Where(d => d.spid == spid).ToList();
        var refdwbhList = batchList.Where(wh => !string.IsNullOrWhiteSpace(wh.refdwbh)).Select(batch => batch.refdwbh).ToList();
        var mchkList = helper.Helper.Queryable<mchk>().Where(d => refdwbhList.Contains(d.dwbh)).ToList();
        // The batch list is already sorted by date descending, so First picks the newest row of
        // each pihao. Example: rows A(day 2), A(day 1), B(day 1) give A(day 2) and B(day 1).
        var pihaoKeys = batchList.GroupBy(d => d.pihao).Select(d => d.Key);
        var list = pihaoKeys.Select(d => batchList.First(batch => batch.pihao == d)).ToList().Where(d => pihaoKeys.Contains(d.pihao))
            .Select(d =>
            {
                // Codes are compared after trimming both sides, and a null refdwbh or an unmatched
                // code leaves the name empty.
                var unit = mchkList.FirstOrDefault(mc => d.refdwbh != null && mc.dwbh.Trim() == d.refdwbh.Trim());
                var mcName = unit == null ? "" : unit.dwmch;
                // The output swaps the two fields: pihao carries the stored pihao2 and pihao2
                // carries the stored pihao. Images are counted against pihao2 after trimming.
                return new
                {
                    pihao = d.pihao2,
                    count = imgList.Count(img => img.spph.Trim() == d.pihao2.Trim()),
                    rq = d.rq,
                    pihao2 = d.pihao,
                    dwmch = mcName
                };
            }).OrderBy(d => d.dwmch).OrderBy(d => d.count).ToList();
        return list;

    }

    /// <summary>
    /// Returns every image of the product and batch, newest upload time first, sorted in memory
    /// after the query has run.
    /// </summary>
    public object GetPiHaoImgFirst(string spid, string spph)
    {
        SqlHelper helper = new SqlHelper();
        var list = helper.Helper.Queryable<sphwimg>().Where(a => a.spid == spid && a.spph == spph).ToList();
        return list.OrderByDescending(d => d.ontime);
    }

    /// <summary>
    /// Removes one image row, recomputes the product's flags and deletes the file. Exceptions are
    /// returned in msg rather than thrown.
    /// </summary>
    public bool DelPihaoImg(string spph,string wzlj,string phurl,string spid,out string msg)
    {
        bool success = false;
        try
        {
            SqlHelper helper = new SqlHelper();
            var count=helper.Helper.Deleteable<sphwimg>().Where(a => a.spph == spph && a.wzlj == wzlj).ExecuteCommand();

            var model = new Models.spkfk();
            // Other images of the product may remain, so is_sm stays "是" while any sphwimg row
            // exists for spid. is_smwc is reset to "否" either way.
            model.is_sm = helper.Helper.Queryable<sphwimg>().Where(a => a.spid == spid).Count() > 0 ? "是" : "否";
            model.is_smwc = "否";           
            var num=helper.Helper.Updateable<spkfk>(model).UpdateColumns(a => new { a.is_sm, a.is_smwc }).Where(a => a.spid == spid).ExecuteCommand();
            // The file on disk is deleted only when the delete removed at least one row and the
            // product update touched at least one row.
            if (count <= 0 || num <= 0)
            {
                success = false;
                msg = "数据库操作失败count=" + count+"    num="+num;
            }
            else
            {
                GetModelHelper getModel = new GetModelHelper();
                string imageFilePath = getModel.ReturnPath(wzlj);
                if (System.IO.File.Exists(imageFilePath))
                {
                    System.IO.File.Delete(imageFilePath);
                }

                success = true;
                msg = "操作成功";
            }

        }
        catch (Exception e)
        {
            msg = "图片删除失败" + e.Message;
            success = false;
        }
        return success;
    }

    /// <summary>
    /// Stamps each stored image of the product and batch, then returns their public URLs. spid and
    /// spph are trimmed before the Trim calls' try block, so a null argument throws to the caller.
    /// </summary>
    public object ImportPiHaoImg(string spid, string spph,string isYz, out string msg)
    {
        SqlHelper helper = new SqlHelper();
        var list = helper.Helper.Queryable<sphwimg>().Where(a => a.spid == spid.Trim()&&a.spph==spph.Trim()).ToList();
        try
        {
            YinZhangHelper helperYz = new YinZhangHelper();
            GetModelHelper getModel = new GetModelHelper();
            foreach (Models.sphwimg img in list)
            {
                string imageFilePath = getModel.ReturnPath(img.wzlj); //没有盖章的图
                // A placeholder bitmap is created so that the finally block always has an image to
                // dispose, even when the file is missing.
                System.Drawing.Image newImage = new Bitmap(829, 1169);
                try
                {
                    if (System.IO.File.Exists(imageFilePath))
                    {
                        newImage.Dispose();
                        newImage = System.Drawing.Image.FromFile(imageFilePath, true);  
                        // The stamp is applied only when isYz is exactly "Y".
                        helperYz.AddWaterPic(newImage, EPictureType.zjbg, img.phurl,isYz=="Y");
                    }
                }
                finally
                {
                    newImage.Dispose();
                }
            }
            // "0" signals success. On failure msg carries the error, but the URL list below is
            // still built and returned.
            msg = "0";
        }
        catch (Exception e)
        {
            msg = "图片操作失败" + e.Message;
        }

        GetModelHelper getModelHelper = new GetModelHelper();
        var ip = getModelHelper.ReturnIp();
        ip = ip + "zjbgPic/";
        // Each result maps wzlj to the stored phurl and phurl to the server address plus
        // "zjbgPic/" plus that name.
        var newList = list.Select(a => new { wzlj = a.phurl, phurl = ip + a.phurl }).ToList(); 
        return newList;
    }

    /// <summary>
    /// Saves the first posted file under the upload folder, records obj as an image row and marks
    /// the product as having images, with isEnd written to is_smwc. A request without files throws
    /// and is reported through msg.
    /// </summary>
    public bool UpLoadPiHaoImg(HttpContext httpContext ,Models.sphwimg obj,string isEnd, out string msg)
    {
        bool result = false;
        try
        {
            SqlHelper helper = new SqlHelper();
            var metaFile = httpContext.Request.Files[0];
            // Backslashes are turned into slashes so that GetFileName strips any directory part a
            // client sends in either style.
            var fileName = Path.GetFileName(metaFile.FileName.Replace('\\', '/'));
            //uploadPath是图片的存放路径
            string uploadPath = System.Web.HttpRuntime.AppDomainAppPath + "upload\\";
            string savePath = Path.GetFullPath(Path.Combine(uploadPath, fileName));
            // The resolved path must still start with the upload folder, so a name that resolves
            // outside it is rejected.
            if (string.IsNullOrEmpty(fileName) || !savePath.StartsWith(Path.GetFullPath(uploadPath), StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("文件名无效");
            }
            if (!System.IO.Directory.Exists(uploadPath))
            {
                System.IO.Directory.CreateDirectory(uploadPath);
            }
            // Existing files are never overwritten, and the user is asked to rename instead.
            if (File.Exists(savePath))
            {
                result = false;
                msg = "存在相同名称的图片，请重命名后重新上传";
            }
            else if (helper.HasSpaceFor(metaFile))
            {               
                // The file is written before the database insert and product update.
                metaFile.SaveAs(savePath);
                helper.Helper.Insertable<sphwimg>(obj).ExecuteCommand();
                var model = new Models.spkfk();
                model.is_sm = "是";
                model.is_smwc = isEnd;
                 helper.Helper.Updateable<spkfk>(model).UpdateColumns(a => new { a.is_sm, a.is_smwc }).Where(a => a.spid == obj.spid).ExecuteCommand();
                 msg = "图片上传成功";
                 result = true;
            }
            else
            {
                result = false;
                msg = "内存空间已满，上传失败，请清理空间";
            }
        }
        catch (Exception e)
        {
            result = false;
            msg= "图片上传失败" + e.Message;
        }

        return result;
    }

    /// <summary>
    /// Writes a detail line's is_sc, then recomputes its receipt header's state from all lines of
    /// that receipt. hz is replaced only on success, and both lookups failing return false with hz
    /// unchanged.
    /// </summary>
    public bool UpdateMxState(Models.jh_rkmx mx,ref Models.jh_rkhz hz, out string msg)
    {
        bool success = true;
        try
        {
            SqlHelper helper = new SqlHelper();
            var mxModel = helper.Helper.Queryable<jh_rkmx>().First(d => d.djbh == mx.djbh && d.spid == mx.spid && d.pihao == mx.pihao);
            if (mxModel==null)
            {
                msg = string.Format("未找到对应{0}/{1}的入库信息",mx.spid,mx.pihao);
                return false;
            }
            mxModel.is_sc = mx.is_sc;
            helper.Helper.Updateable<jh_rkmx>(mxModel).UpdateColumns(d => new jh_rkmx { is_sc = mx.is_sc })
                .Where(d => d.djbh == mx.djbh && d.spid == mx.spid && d.pihao == mx.pihao).ExecuteCommand();
            var mxList = helper.Helper.Queryable<jh_rkmx>().Where(d => d.djbh == mxModel.djbh).ToList();
            var hzModel = helper.Helper.Queryable<jh_rkhz>().First(d => d.djbh == mxModel.djbh);
            if (hzModel == null)
            {
                msg = string.Format("数据异常，{0}/{1}缺少对应的汇总信息", mx.spid, mx.pihao);
                return false;
            }
            // Missing states count as 0, so the checks below see only values.
            mxList.ForEach(d => {
                if (!d.is_sc.HasValue)
                    d.is_sc = 0;
            });
            // All nonzero gives 2, all zero gives 0, and a mix gives 1. Example: lines [1, null]
            // become [1, 0], which gives 1, while [1, 2] gives 2. The list holds at least the line
            // just updated.
            var newState = mxList.All(d => d.is_sc != 0) ? 2 : (mxList.All(d => d.is_sc == 0 && d.is_sc.HasValue) ? 0 : 1);
            // The header is written only when the derived state differs from its stored one.
            if (newState != hzModel.is_sc)
            {
                hzModel.is_sc = newState;
                helper.Helper.Updateable<jh_rkhz>().UpdateColumns(d => new jh_rkhz { is_sc = hzModel.is_sc })
                    .Where(d => d.djbh == hzModel.djbh).ExecuteCommand();
            }

            hz = hzModel;
            msg = "更新成功";
        }
        catch (Exception e)
        {
            success = false;
            msg = e.Message;
            Log.Error("更新明细上传状态", e.Message);
        }
        return success;
    }

    /// <summary>
    /// Sets the receipt header's is_sc directly from hz without looking at its lines, and logs and
    /// returns any database error.
    /// </summary>
    public bool UpdateHzState(Models.jh_rkhz hz, out string msg)
    {
        bool success = true;
        try
        {
            SqlHelper helper = new SqlHelper();           
            helper.Helper.Updateable<jh_rkhz>().UpdateColumns(d => new jh_rkhz { is_sc = hz.is_sc })
                .Where(d => d.djbh == hz.djbh).ExecuteCommand();
            msg = "更新成功";
        }
        catch (Exception e)
        {
            success = false;
            msg = e.Message;
            Log.Error("更新汇总上传状态", e.Message);
        }
        return success;
    }
}
