<%@ WebHandler Language="C#" Class="DanWeiHandler" %>

using System;
using System.Web;
using System.Collections.Generic;

/// <summary>
/// 单位首营：客户分类、客户、资质分类、资质图片（查看、盖章导出、上传、删除）
/// </summary>
public class DanWeiHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        DanWeiShouYingData helper = new DanWeiShouYingData();
        try
        {
            // 上传为 multipart：字段为 dwimg 的属性名及 type、isEnd，文件为 Request.Files[0]
            Dictionary<string, string> form = null;
            DanWeiSelect select;
            if (HttpHelper.IsUpload(context))
            {
                form = new SqlHelper().GetKeyValue(context, out msg);
                select = HttpHelper.FormModel<DanWeiSelect>(form);
            }
            else
            {
                select = new GetModelHelper().GetPostModel<DanWeiSelect>(context, out msg);
            }
            if (select != null)
            {
                switch (select.type)
                {
                    case EDanWei.GetCustomerType:
                        data = helper.GetCustomerType(select.hzcode);
                        break;
                    case EDanWei.GetCustomer:
                        data = helper.GetCustomer(select.khflbh, select.zjm, select.bhurl);
                        break;
                    case EDanWei.GetZZType:
                        data = helper.GetZiZhi(select.yjbh);
                        break;
                    case EDanWei.GetPic:
                        data = helper.GetPic(select.yjbh, select.zzbh);
                        break;
                    case EDanWei.ImportPic:
                        data = helper.ImportImg(select.yjbh, select.zzbh, select.isYz, out msg);
                        break;
                    case EDanWei.UpLoadPic:
                        data = helper.UpLoadPic(context, HttpHelper.FormModel<Models.dwimg>(form), select.isEnd, out msg);
                        break;
                    case EDanWei.DelPic:
                        data = helper.DelDanWeiPic(select.yjbh, select.wzlj);
                        break;
                    case EDanWei.GetCustomerByZjm:
                        data = helper.GetCustomerByZjm(select.zjm);
                        break;
                    default:
                        msg = "unknown type";
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("单位首营", ex.Message);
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
