<%@ WebHandler Language="C#" Class="GetImageHandler" %>

using System;
using System.Web;

/// <summary>
/// 压缩包接口：?type=zjbg|fp|shtx|spsy 按单号或商品批号打包盖章图片，type=delete 清空压缩包文件夹；
/// 需带正确的 Key，回复为 URL 编码的 Result JSON
/// </summary>
public class GetImageHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        GetImageData data = new GetImageData();
        Result result = new Result { Code = EResultCode.Error };
        PostModel post;
        try
        {
            if (!data.CheckParam(context, out post) || post == null)
            {
                result.Message = "参数错误";
            }
            else if (!data.CheckUser(post.Key))
            {
                result.Message = "密钥错误，拒绝访问";
            }
            else
            {
                string kind = HttpHelper.GetParam(context, "type");
                bool byDjbh = !string.IsNullOrEmpty(post.Djbh);
                bool isHave = false;
                string url = null;
                switch (kind)
                {
                    case "zjbg":
                        url = byDjbh ? data.GetZjbgZipPath(post.Djbh, post.Isyz, out isHave) : data.GetZjbgBySpid(post.SpidArr, post.PihaoArr, post.Isyz, out isHave);
                        break;
                    case "fp":
                        url = byDjbh ? data.GetFpZipPath(post.Djbh, post.Isyz, out isHave) : data.GetFpBySpid(post.SpidArr, post.PihaoArr, post.Isyz, out isHave);
                        break;
                    case "shtx":
                        url = byDjbh ? data.GetShtxZipPath(post.Djbh, post.Isyz, out isHave) : data.GetShtxBySpid(post.SpidArr, post.PihaoArr, post.Isyz, out isHave);
                        break;
                    case "spsy":
                        url = data.GetSpsyBySpid(post.SpidArr, post.PihaoArr, post.Isyz, out isHave);
                        break;
                    case "delete":
                        data.DeleteFolder();
                        result.Code = EResultCode.Success;
                        result.Message = "压缩包已清空";
                        break;
                    default:
                        result.Message = "unknown type";
                        break;
                }
                if (url != null)
                {
                    result.Code = isHave ? EResultCode.Success : EResultCode.Error;
                    result.Message = isHave ? url : "没有找到图片";
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("压缩包接口", ex.Message);
            result.Code = EResultCode.Error;
            result.Message = "操作失败" + ex.Message;
        }
        context.Response.ContentType = "text/plain";
        context.Response.Write(data.GetParam(result));
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
