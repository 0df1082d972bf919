/*
 * Saves an uploaded seal image into the application's YinZhangImg folder. It accepts only file
 * names whose extension matches an installed image decoder, and it reports the outcome through a
 * bool and a message.
 */
using System;
using System.Web;
using System.IO;
using System.Drawing.Imaging;

public class YinZhangData
{
    public YinZhangData()
    { }

    /// <summary>
    /// 上传印章图片
    /// </summary>
    /// <param name="context"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public bool UploadYingZhang(HttpContext context, out string msg)
    {
        try
        {
            // Only the first posted file is used. GetFileName keeps just the bare name and drops
            // any client directory part.
            HttpPostedFile postedFile = context.Request.Files[0];
            string filename = Path.GetFileName(postedFile.FileName.Replace('\\', '/'));
            Log.Debug("filename", filename);
            if (!IsImageFileName(filename))
            {
                msg = "上传图片失败，文件类型不是图片";
                return false;
            }
            // The folder is not created here; if it is missing, SaveAs throws and control moves to
            // the catch.
            string path = System.Web.HttpRuntime.AppDomainAppPath + "YinZhangImg\\";
            // An existing file with the same name is deleted first, so a new upload replaces the
            // old seal.
            if (File.Exists(path + filename))
            {
                File.Delete(path + filename);
            }
            postedFile.SaveAs(path + filename);
            msg = "操作成功";
            return true;
        }
        catch (Exception ex)
        {
            // Any exception gives false, with its message both returned and logged.
            msg = "上传图片失败" + ex.Message;
            Log.Error("印章上传", ex.Message);
            return false;
        }

    }

    private static bool IsImageFileName(string filename)
    {
        string ext = Path.GetExtension(filename);
        // A name with no extension is rejected at once.
        if (string.IsNullOrEmpty(ext))
        {
            return false;
        }
        foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
        {
            if (string.IsNullOrEmpty(codec.FilenameExtension))
            {
                continue;
            }
            foreach (string pattern in codec.FilenameExtension.Split(';'))
            {
                // Decoder lists look like "*.JPG;*.JPEG", so trimming the star leaves ".JPG",
                // which matches ".jpg" when case is ignored.
                if (string.Equals(pattern.Trim().TrimStart('*'), ext, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
        }
        return false;
    }
}
