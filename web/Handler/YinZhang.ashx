<%@ WebHandler Language="C#" Class="YinZhangHandler" %>

using System.Web;

/// <summary>
/// 上传印章图片（multipart，文件名即印章名，替换 YinZhangImg 下的同名印章）
/// </summary>
public class YinZhangHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        bool ok = new YinZhangData().UploadYingZhang(context, out msg);
        HttpHelper.WriteResult(context, ok, msg, null);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
