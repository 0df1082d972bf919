/*
 * Builds zip archives of image files picked from the database, either by document number or by
 * product and batch pairs, and returns the site-relative path of the zip. Each public Get method
 * runs a SqlHelper query into a list of FileModel entries, each holding a path and a file name. If
 * nothing matches, the method sets isHave to false and returns an empty string. Otherwise it names
 * the archive with a prefix and a millisecond timestamp and hands the list to GetZipfile.
 * GetZipfile and DeleteFolder share the static zipLock, so building an archive and clearing
 * ZipFolder never overlap. CheckParam, CheckUser and GetParam handle the request JSON, the
 * configured key check and URL-encoded JSON results.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;

/// <summary>
/// GetImageData 的摘要说明
/// </summary>
public class GetImageData
{
    /// <summary>
    /// Static, so a single lock object serves every instance and every request in the application
    /// domain.
    /// </summary>
    private static readonly object zipLock = new object();

    /// <summary>
    /// Sets isHave to true whenever the zip steps finish without throwing, whatever CopyFile
    /// actually copied. The returned path is relative to the site root while the file sits under
    /// the application path, so a fileName of N gives "/ZipFolder/N.zip".
    /// </summary>
    private string GetZipfile(List<FileModel> listAll, EYinZhangType type, string fileName, bool isyz, out bool isHave)
    {
        ZipHelperForPic zip = new ZipHelperForPic();
        // The copy, zip and delete steps share this one fixed CopyFile folder, so one request at a
        // time runs them, and the zip is built before the folder is deleted.
        lock (zipLock)
        {
            zip.CopyFile(listAll, type, isyz);
            string fileFolder = HttpRuntime.AppDomainAppPath + @"ZipFolder\";
            string spFolder = HttpRuntime.AppDomainAppPath + @"CopyFile\";
            zip.ZipDirectory(spFolder, fileFolder, fileName, false);//压缩
            zip.DeleteFolder(spFolder);
        }
        // Callers reach this point only after their own empty-list check, so true here means the
        // query found rows, not that any file was copied.
        isHave = true;
        return "/ZipFolder/" + fileName + ".zip";
    }

    /// <summary>
    /// 解析入参，如果解析失败证明入参不符合要求
    /// </summary>
    public bool CheckParam(HttpContext context, out PostModel postModel)
    {
        // True means only that reading and JSON parsing did not throw; the resulting model itself
        // is not checked here. Any exception is logged and turned into false with a null model.
        try
        {
            var inputStream = context.Request.InputStream;
            if (inputStream == null)
            {
                postModel = null;
                return false;
            }
            // Reads the whole body from the stream's current position, decoded as UTF-8.
            var reader = new StreamReader(inputStream, Encoding.UTF8);
            var postStr = reader.ReadToEnd();
            postModel = Newtonsoft.Json.JsonConvert.DeserializeObject<PostModel>(postStr);
            return true;
        }
        catch (Exception ex)
        {
            Log.Error("接口转换参数", ex.Message);
            postModel = null;
            return false;
        }
    }

    public bool CheckUser(string key)
    {
        // The == string comparison is ordinal and case-sensitive, so "Key1" and "key1" do not
        // match.
        string keyini = ConfigurationManager.AppSettings["key"].ToString();
        if (keyini == key)
            return true;
        return false;
    }

    public string GetParam(Result result)
    {
        // The whole Result is serialized to JSON and then URL-encoded as UTF-8, so it can travel
        // inside a URL; HttpUtility.UrlEncode turns spaces into '+'.
        var str = Newtonsoft.Json.JsonConvert.SerializeObject(result);
        return HttpUtility.UrlEncode(str, Encoding.UTF8);
    }

    /// <summary>
    /// 根据单号获取单号下所有图片的压缩包
    /// </summary>
    /// <param name="isyz">是否加盖印章</param>
    /// <param name="isHave">是否有数据</param>
    /// <returns>地址</returns>
    public string GetZjbgZipPath(string djbh, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        // This inner join matches the detail batch column pihao2 against the image's spph and
        // keeps only rows whose is_th is "否". Each matching detail row yields its own FileModel,
        // so two detail lines with the same product and batch list the same image twice.
        var productList = sqlHelper.Helper.Queryable<Models.pf_ckmx, Models.sphwimg>((a, b) => a.spid == b.spid && a.pihao2 == b.spph)
          .Where((a, b) => a.djbh == djbh && a.is_th == "否")
          .Select((a, b) => new FileModel()
          {
              Path = b.wzlj,
              FileName = b.phurl,
          }).ToList();
        // With no rows, no zip is built and the lock is never taken.
        if (productList.Count == 0)
        {
            isHave = false;
            return "";
        }
        // The timestamp has 17 digits (4+2+2+2+2+2+3), down to milliseconds. Two requests in the
        // same millisecond would produce the same archive name.
        var fileName = "商品质检报告_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productList, EYinZhangType.zjbg, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <summary>
    /// 根据单号获取单号下所有图片的压缩包
    /// </summary>
    /// <returns>地址</returns>
    public string GetFpZipPath(string djbh, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        // Unlike the inspection-report query, this join matches on pihao and reads the wzjl
        // column.
        var productList = sqlHelper.Helper.Queryable<Models.pf_ckmx, Models.fapiaoimg>((a, b) => a.spid == b.spid && a.pihao == b.pihao)
            .Where((a, b) => a.djbh == djbh && a.is_th == "否")
            .Select((a, b) => new FileModel()
            {
                FileName = b.phurl,
                Path = b.wzjl
            }).ToList();
        if (productList.Count == 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品发票_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productList, EYinZhangType.fp, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <summary>
    /// 根据单号获取单号下所有图片的压缩包
    /// </summary>
    /// <param name="djbh">单号</param>
    public string GetShtxZipPath(string djbh, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        // Uses the same join keys and filter as the invoice query, but reads from T_Shtximg.
        var productList = sqlHelper.Helper.Queryable<Models.pf_ckmx, Models.T_Shtximg>((a, b) => a.spid == b.spid && a.pihao == b.pihao)
            .Where((a, b) => a.djbh == djbh && a.is_th == "否")
            .Select((a, b) => new FileModel()
            {
                FileName = b.phurl,
                Path = b.wzjl
            }).ToList();
        if (productList.Count == 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品随货同行_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productList, EYinZhangType.shtx, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <summary>
    /// 根据商品和批号获取所有图片的压缩包
    /// </summary>
    /// <param name="spidArr">商品列表</param>
    /// <param name="pihaoArr">批号列表</param>
    /// <param name="isyz">是否加盖印章</param>
    /// <param name="isHave">是否有数据</param>
    /// <returns>地址</returns>
    public string GetZjbgBySpid(string[] spidArr, string[] pihaoArr, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<FileModel> productAllList = new List<FileModel>();
        // The arrays are paired by index, and a separate query runs for each pair. For example,
        // spidArr ["A","B"] and pihaoArr ["1","2"] query (A,1) and then (B,2). pihaoArr must be at
        // least as long as spidArr or indexing throws; extra pihaoArr entries are ignored.
        for (int i = 0; i < spidArr.Length; i++)
        {
            var spid = spidArr[i];
            var pihao = pihaoArr[i];
            var productList = sqlHelper.Helper.Queryable<Models.sphwimg>()
                .Where(a => a.spid == spid && a.spph == pihao)
                .Select(a => new FileModel()
                {
                    Path = a.wzlj,
                    FileName = a.phurl,
                }).ToList();
            // Results are appended without removing duplicates, so a pair listed twice adds its
            // images twice.
            productAllList.AddRange(productList);
        }
        // A count cannot be negative, so this is the same as an empty-list check.
        if (productAllList.Count <= 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品质检报告_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productAllList, EYinZhangType.zjbg, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <summary>
    /// 根据单条商品获取实物
    /// </summary>
    public string GetSpsyBySpid(string[] spidArr, string[] pihaoArr, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<FileModel> productAllList = new List<FileModel>();
        for (int i = 0; i < spidArr.Length; i++)
        {
            var spid = spidArr[i];
            var pihao = pihaoArr[i];
            // spimg is filtered by spid alone, and the file name comes from the bhurl column.
            var productList = sqlHelper.Helper.Queryable<Models.spimg>()
                .Where(a => a.spid == spid)
                .Select(a => new FileModel()
                {
                    Path = a.wzlj,
                    FileName = a.bhurl,
                }).ToList();
            productAllList.AddRange(productList);
        }
        if (productAllList.Count <= 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品首营_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productAllList, EYinZhangType.zjbg, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <param name="spidArr">商品列表</param>
    /// <param name="pihaoArr">批号列表</param> 
    /// <param name="isyz">是否加盖印章</param>
    /// <param name="isHave">是否有数据</param>
    /// <returns>地址</returns>
    public string GetFpBySpid(string[] spidArr, string[] pihaoArr, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<FileModel> productAllList = new List<FileModel>();
        for (int i = 0; i < spidArr.Length; i++)
        {
            var spid = spidArr[i];
            var pihao = pihaoArr[i];
            // One query per index-paired product and batch against fapiaoimg, using the same
            // columns as the invoice-by-document query.
            var productList = sqlHelper.Helper.Queryable<Models.fapiaoimg>()
                .Where(a => a.spid == spid && a.pihao == pihao)
                .Select(a => new FileModel()
                {
                    FileName = a.phurl,
                    Path = a.wzjl
                }).ToList();
            productAllList.AddRange(productList);
        }
        if (productAllList.Count <= 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品发票_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productAllList, EYinZhangType.fp, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <param name="spidArr">商品列表</param>
    /// <param name="pihaoArr">批号列表</param>
    /// <param name="isyz">是否加盖印章</param>
    /// <param name="isHave">是否有数据</param>
    /// <returns>地址</returns>
    public string GetShtxBySpid(string[] spidArr, string[] pihaoArr, bool isyz, out bool isHave)
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<FileModel> productAllList = new List<FileModel>();
        for (int i = 0; i < spidArr.Length; i++)
        {
            var spid = spidArr[i];
            var pihao = pihaoArr[i];
            // Goods-receipt detail rows are joined to T_Shtximg by document number and then
            // grouped by path and file name. Within one pair, each image appears once even when
            // several receipt rows share its document. Duplicates across different pairs remain.
            var productList = sqlHelper.Helper.Queryable<Models.jh_rkmx, Models.T_Shtximg>((a, b) => a.djbh == b.djbh)
                .Where((a, b) => a.spid == spid && a.pihao == pihao && a.is_th == "否")
                .GroupBy((a, b) => new { b.wzjl, b.phurl })//分组
                .Select((a, b) => new FileModel()
                {
                    FileName = b.phurl,
                    Path = b.wzjl
                }).ToList();
            // The grouping happens inside each query, so the combined list can still repeat an
            // image across pairs.
            productAllList.AddRange(productList);
        }
        if (productAllList.Count <= 0)
        {
            isHave = false;
            return "";
        }
        var fileName = "商品随货同行_" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        var fileUrl = GetZipfile(productAllList, EYinZhangType.shtx, fileName, isyz, out isHave);
        return fileUrl;
    }

    /// <summary>
    /// 清空压缩包文件夹
    /// </summary>
    public void DeleteFolder()
    {
        // Points at the same ZipFolder that GetZipfile writes archives into.
        var fileFolder = HttpRuntime.AppDomainAppPath + @"ZipFolder\";
        ZipHelperForPic ziphelp = new ZipHelperForPic();
        // Clears every zip in ZipFolder, including paths already handed to callers, but not while
        // a zip is being built.
        lock (zipLock)
        {
            ziphelp.DeleteFolder(fileFolder);
        }
    }
}
