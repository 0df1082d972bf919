/*
 * Saves an uploaded image into the application's upload folder and records it in the database
 * through SqlSugar, and deletes both the record and the file. Both UploadPic overloads take the
 * same steps on the first posted file: reject a non-image name, reject a name already on disk,
 * check storage space, save the file, then insert one T_Shtximg or a list. Success is reported
 * only when the insert affects at least one row, and every other outcome, exceptions included,
 * returns false with a message in msg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using SqlSugar;
using System.IO;
using Models;

/// <summary>
/// SuiHuoTongXingData 的摘要说明
/// </summary>
public class SuiHuoTongXingData
{
    /// <summary>
    /// 此方法用于上传随货同行图片
    /// </summary>
    /// <returns></returns>
    public bool UploadPic(HttpContext httpContext,T_Shtximg shtx ,out string msg)
    {
        bool reState = false;
        try
        {
            SqlHelper sH = new SqlHelper();
            // Only the first posted file is used; a request with no files throws here, and the
            // catch turns that into false with the exception text.
            HttpPostedFile file = httpContext.Request.Files[0];
            // Backslashes become forward slashes so GetFileName strips any client path, e.g.
            // C:\pics\a.jpg becomes a.jpg.
            string fileName = Path.GetFileName(file.FileName.Replace('\\', '/'));
            string path = HttpRuntime.AppDomainAppPath + "upload\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // The checks run in order and the first failure wins, so a bad file type is reported
            // before a name clash, and space is checked only for a new name.
            if (!InvoiceSelectData.IsImageFileName(fileName))
            {
                msg = "文件类型不支持，上传失败";
                reState = false;
            }
            else if (File.Exists(path + fileName))
            {
                msg = "存在相同名称的图片，请重命名后重新上传";
                reState = false;
            }
            else if (sH.HasSpaceFor(file))
            {
                // The file is saved first and the insert runs afterwards.
                file.SaveAs(path + fileName);
                int row = sH.Helper.Insertable(shtx).ExecuteCommand();
                if (row > 0)
                {
                    msg = "图片上传成功";
                    reState = true;
                }
                else
                {
                    msg = "数据库操作失败";
                    reState = false;
                }
            }
            else
            {
                msg = "内存空间已满，上传失败，请清理空间";
                reState = false;
            }
        }
        catch (Exception ex)
        {
            // Any exception from the file or database steps is logged and returned as false with
            // its message appended.
            Log.Error("发票图片", ex.Message);
            msg = "图片上传出错" + ex.Message;
            reState = false;
        }

        return reState;
    }
    /// <summary>
    /// 此方法用于上传随货同行图片
    /// </summary>
    /// <returns></returns>
    public bool UploadPic(HttpContext httpContext, List<T_Shtximg> shtxList, out string msg)
    {
        bool reState = false;
        try
        {
            SqlHelper sH = new SqlHelper();

            // Same checks in the same order as the single-record overload; only the insert
            // differs.
            HttpPostedFile file = httpContext.Request.Files[0];
            string fileName = Path.GetFileName(file.FileName.Replace('\\', '/'));
            string path = HttpRuntime.AppDomainAppPath + "upload\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!InvoiceSelectData.IsImageFileName(fileName))
            {
                msg = "文件类型不支持，上传失败";
                reState = false;
            }
            else if (File.Exists(path + fileName))
            {
                msg = "存在相同名称的图片，请重命名后重新上传";
                reState = false;
            }
            else if (sH.HasSpaceFor(file))
            {
                file.SaveAs(path + fileName);

                // All list items go in one Insertable call, and any affected-row count above zero
                // is reported as success.
                int row = sH.Helper.Insertable(shtxList).ExecuteCommand();
                if (row > 0)
                {
                    msg = "图片上传成功";
                    reState = true;
                }
                else
                {
                    msg = "数据库操作失败";
                    reState = false;
                }
            }
            else
            {
                msg = "内存空间已满，上传失败，请清理空间";
                reState = false;
            }
        }
        catch (Exception ex)
        {
            Log.Error("发票图片", ex.Message);

            msg = "图片上传出错" + ex.Message;
            reState = false;
        }

        return reState;
    }

    public bool DelPic(string wzjl, string djbh, string flbh, out string msg)
    {
        bool reState = false;
        try
        {
            SqlHelper sH = new SqlHelper();
            GetModelHelper gH = new GetModelHelper();
            // The record is read by wzjl before deleting, because the file path comes from it and
            // can't be read once the row is gone.
            var item = sH.Helper.Queryable<T_Shtximg>().Where(a => a.wzjl == wzjl).First();
            string localPath = gH.ReturnPath(item.wzjl);
            // The delete matches both djbh and wzjl, so a wzjl stored under another djbh deletes
            // no row and leaves the file in place.
            int row = sH.Helper.Deleteable<T_Shtximg>().Where(a => a.djbh == djbh && a.wzjl == wzjl).ExecuteCommand();
            if (row > 0)
            {
                // The file is removed only after a row was deleted; a file already gone is not
                // treated as an error.
                if (File.Exists(localPath))
                {
                    File.Delete(localPath);
                }

                reState = true;
                msg = "图片删除成功";
            }
            else
            {
                reState = false;
                msg = "图片删除失败";
            }
        }
        catch (Exception ex)
        {
            reState = false;
            msg = "图片删除失败" + ex.Message;
            Log.Error("发票图片删除", ex.Message);
        }

        return reState;
    }

}
