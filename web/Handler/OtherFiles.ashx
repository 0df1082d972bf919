<%@ WebHandler Language="C#" Class="OtherFilesHandler" %>

using System;
using System.Web;

/// <summary>
/// 其他文件：文件类型、按名称和类型查文件、删除；multipart 提交为上传文件
/// </summary>
public class OtherFilesHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        OtherFileData helper = new OtherFileData();
        try
        {
            if (HttpHelper.IsUpload(context))
            {
                // 字段为 T_OtherFile 的属性名，文件为 Request.Files[0]
                var values = new SqlHelper().GetKeyValue(context, out msg);
                if (values != null)
                {
                    data = helper.UploadFile(context, HttpHelper.FormModel<Models.T_OtherFile>(values), out msg);
                }
            }
            else
            {
                OtherFilesSelect select = new GetModelHelper().GetPostModel<OtherFilesSelect>(context, out msg);
                if (select != null)
                {
                    switch (select.Type)
                    {
                        case EFilesType.GetFlies:
                            data = helper.GetFiles(select.FileName, select.Flbh);
                            break;
                        case EFilesType.DeleteFile:
                            data = helper.DeleteFile(select.IdArr, select.NameArr, out msg);
                            break;
                        case EFilesType.GetFileType:
                            data = helper.GetFileType();
                            break;
                        default:
                            msg = "unknown type";
                            break;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("其他文件", ex.Message);
            msg = ex.Message;
            data = null;
        }
        // 方法返回 false 或 null 时为 Error
        HttpHelper.WriteResult(context, data is bool ? (bool)data : data != null, msg, data);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
