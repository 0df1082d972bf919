/*
 * Serves an other-files feature: it lists file types with a leading catch-all entry, searches file
 * records joined to the uploader's name, and uploads or deletes files so that rows in T_OtherFile
 * and copies in the OtherFiles folder under the application root stay paired. Each method builds
 * its own SqlHelper, so calls share no state. Upload and delete catch exceptions and report
 * through a bool result plus an out message.
 */
using Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

/// <summary>
///OtherFileData 的摘要说明
/// </summary>
public class OtherFileData
{
	public OtherFileData()
	{
	}

    /// <summary>
    /// 获取所有文件类型
    /// </summary>
    public object GetFileType()
    {
        SqlHelper sqlHelper = new SqlHelper();
        List<T_OtherFileType> list = new List<T_OtherFileType>();
        // This entry is added first so that it heads the list ahead of the stored types, and it is
        // not read from the database.
        T_OtherFileType tOtherFile = new T_OtherFileType() { zzname = "全部文件", zzbh = "", zzid = "" };
        list.Add(tOtherFile);
        List<T_OtherFileType> list2 = sqlHelper.Helper.Queryable<T_OtherFileType>().ToList();
        list.AddRange(list2);
        return list;
    }

    /// <summary>
    /// 通过文件名,类型获取文件
    /// </summary>
    public object GetFiles(string fileName, string flbh)
    {
        // Inner join on Dzyid, so a file with no matching cb_User row is left out; both filters
        // are substring matches.
        SqlHelper sqlHelper = new SqlHelper();
        //多表查询      
        var list = sqlHelper.Helper.Queryable<T_OtherFile, cb_User>((a, b) => a.Dzyid == b.dzyid)
            .Where(a => a.FileName.Contains(fileName) && a.Flbh.Contains(flbh))
            .Select((a, b) => new
            {
                Id = a.Id,
                FileName = a.FileName,
                FilePath = a.FilePath,
                RiQi = a.RiQi,
                OnTime = a.OnTime,
                dzyname = b.dzyname
            })
            .ToList();
        return list;
    }

    /// <summary>
    /// 上传文件
    /// </summary>
    public bool UploadFile(HttpContext context, T_OtherFile obj, out string msg)
    { 
        try
        {
            SqlHelper sqlHelper = new SqlHelper(); 
            // Names must be unique among stored rows, and this exact comparison on obj.FileName
            // runs before any bytes are written.
            int isExistFileName = sqlHelper.Helper.Queryable<T_OtherFile>().Where(a => a.FileName == obj.FileName).Count();
            if (isExistFileName > 0)
            {
                msg = "存在相同名称的文件，请重命名后重新上传";
                return false;
            }
            // Only the first posted file is handled.
            HttpPostedFile file = context.Request.Files[0];
            if (!sqlHelper.HasSpaceFor(file))
            {
                msg = "内存已满，请清理内存后重新上传";
                return false;
            }
            string path = HttpRuntime.AppDomainAppPath + "OtherFiles\\";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // Turning backslashes into slashes lets GetFileName strip a client path, for example
            // C:\docs\a.pdf becomes a.pdf.
            string filename = System.IO.Path.GetFileName(file.FileName.Replace('\\', '/'));
            file.SaveAs(path + filename);
            // The row is inserted only after the file is on disk, and res is the affected-row
            // count.
            int res = sqlHelper.Helper.Insertable(obj).ExecuteCommand();
            msg = res > 0 ? "上传成功" : "上传失败";
            return res > 0;
        }
        catch (Exception ex)
        {
            msg = "文件上传失败" + ex.Message;
            return false;
        }
    }


    /// <summary>
    /// 删除文件
    /// </summary>
    public bool DeleteFile(int[] idArr, string[] fileNameArr, out string msg)
    {
        SqlHelper sqlHelper = new SqlHelper();
        try
        {
            // Names are read before the delete because the rows are gone afterwards, and they
            // limit disk removal to files that belonged to the requested ids.
            List<string> rowNames = sqlHelper.Helper.Queryable<T_OtherFile>().Where(a => idArr.Contains(a.Id)).Select(a => a.FileName).ToList();
            int sucessNum = sqlHelper.Helper.Deleteable<T_OtherFile>().In(idArr).ExecuteCommand();
            string path = HttpRuntime.AppDomainAppPath + "OtherFiles\\";

            // Success is reported when at least one row was removed, even if fewer than
            // idArr.Length were.
            if (sucessNum > 0)
            {
                // Only names in fileNameArr that match a deleted row are removed from disk, each
                // cut to its last path segment as in UploadFile, and missing files are skipped.
                foreach (var fileName in fileNameArr.Where(rowNames.Contains).Select(a => System.IO.Path.GetFileName(a.Replace('\\', '/'))))
                {
                    if (System.IO.File.Exists(path + fileName))
                    {
                        System.IO.File.Delete(path + fileName);
                    }
                }
                msg = "操作成功";
                return true;
            }
            else
            {
                msg = "操作失败";
                return false;
            }
        }
        catch (Exception ex)
        {
            msg = "操作失败" + ex.Message;
            return false;
        }
    }
}
