/*
 * Serves ASP.NET request handling by turning a posted JSON body or the form fields into objects,
 * checking free space on the application's drive before an upload, building an http base address
 * from the current request, and mapping an image URL to a local path through config.ini.
 * GetPostModel and GetKeyValue report failure through the out message rather than by throwing: it
 * is empty on success.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;

public class GetModelHelper
{
    /// <summary>
    /// 获取post提交的json转为对象返回
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="httpContext"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public T GetPostModel<T>(HttpContext httpContext, out string msg)
    {
        // Any read or parse exception is caught, so the caller gets default(T) (null for reference
        // types) and a non-empty msg instead of an exception.
        try
        {
            Stream stream = httpContext.Request.InputStream;
            string strResult = "";
            // Disposing the reader also closes the request input stream, so the body cannot be
            // read again after this call.
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8))
            {
                strResult = reader.ReadToEnd();
            }
            T model = JsonConvert.DeserializeObject<T>(strResult);
            msg = ""; return model;
        }
        catch (Exception ex)
        {
            msg = "对象转换失败" + ex.Message;
            return default(T);
        }
    }
    /// <summary>
    /// 获取键值对，用作大小写不区分情况
    /// </summary>
    /// <param name="context"></param>
    /// <param name="msg"></param>
    /// <returns></returns>
    public Dictionary<string, string> GetKeyValue(HttpContext context, out string msg)
    {
        try
        {
            var request = context.Request.Form;
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // NameValueCollection.Get joins repeated values for one key with commas, so each form
            // name yields a single string.
            foreach (var item in request.Keys)
            {
                dictionary.Add(item.ToString(), request.Get(item.ToString()));
            }
            msg = ""; return dictionary;
        }
        catch (Exception ex) { Log.Error("获取数据失败", ex.Message); msg = "获取数据失败" + ex.Message; return null; }
    }

    /// <summary>
    /// 上传文件前，检查程序所在磁盘是否有足够空间
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public bool HasSpaceFor(HttpPostedFile file)
    {
        string strRootPath = HttpRuntime.AppDomainAppPath;
        // This needs a drive-letter path: "D:\site\" gives "D", but a path with no colon makes
        // IndexOf return -1 and Substring throw.
        string pan = strRootPath.Substring(0, strRootPath.IndexOf(":"));
        long Freespace = GetHardDiskFreeSpace(pan);//获取磁盘可用空间  
        //获取当前文件的字节大小
        int length = file.ContentLength;
        // The comparison is strict, so a file exactly equal to the free space is refused. Because
        // GetHardDiskFreeSpace returns 0 for an unmatched drive, every upload is refused in that
        // case.
        if (length < Freespace)//如果要上传的文件小于磁盘可用空间  
        {
            return true;

        }
        return false;
    }

    /// <summary>  
    /// 获取电脑可用硬盘大小  
    /// </summary>  
    /// <param name="HardDiskName">硬盘名称</param>  
    /// <returns>返回可用空间大小</returns>  
    public long GetHardDiskFreeSpace(string HardDiskName)
    {
        long freeSpace = 0;

        // "D" becomes "D:\", the form DriveInfo.Name uses. The match is exact and case-sensitive,
        // and freeSpace stays 0 when no drive matches.
        HardDiskName += ":\\";
        System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
        foreach (System.IO.DriveInfo drive in drives)
        {
            if (drive.Name == HardDiskName)
            {
                freeSpace = drive.TotalFreeSpace;
            }
        }
        return freeSpace;
    }

    public string ReturnIp()
    {
        string ip = "http://";
        int port = HttpContext.Current.Request.Url.Port;
        string domain = HttpContext.Current.Request.Url.Host;
        ip = ip + domain + ":" + port + "/";
        return ip;
    }

    /// <summary>
    /// 通过编码获取该项目下的图片地址（来源于config文件）
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public string ReturnPath(string url)
    {
        // The regex matches a dotted four-part numeric host or localhost, then a 2–5 digit port.
        // For "localhost:8080/img/a.jpg", ip is "localhost:8080". That value is passed as the key
        // to ReadValue in section Setting, its result replaces the matched part, and every '/'
        // becomes the directory separator. With no match, ip is "" and the URL text is kept as it
        // is.
        url = url.Replace("http://", "").Replace("https://", "");
        System.Text.RegularExpressions.Regex hostPort = new System.Text.RegularExpressions.Regex(@"(\d{2,3}([.]\d{1,3}){3}|localhost):\d{2,5}");
        var ip = hostPort.Match(url).ToString();
        string filePath = HttpRuntime.AppDomainAppPath + "config.ini";
        Ini ini = new Ini(filePath);
        string code = ini.ReadValue("Setting", ip);
        code = hostPort.Replace(url, code);
        code = code.Replace('/', Path.DirectorySeparatorChar);
        return code;
    }


}
