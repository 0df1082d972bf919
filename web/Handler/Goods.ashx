<%@ WebHandler Language="C#" Class="GoodsHandler" %>

using System;
using System.Web;

/// <summary>
/// 商品首营：商品分类、商品、资质汇总、资质图片（查看、盖章导出、删除）；multipart 提交为上传图片
/// </summary>
public class GoodsHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        GoodsShouYingData helper = new GoodsShouYingData();
        try
        {
            if (HttpHelper.IsUpload(context))
            {
                // 字段为 spimg 的属性名，文件为 Request.Files[0]
                var values = new SqlHelper().GetKeyValue(context, out msg);
                if (values != null)
                {
                    data = helper.UpLoadPic(context, HttpHelper.FormModel<Models.spimg>(values), out msg);
                }
            }
            else
            {
                GoodsSelect select = new GetModelHelper().GetPostModel<GoodsSelect>(context, out msg);
                if (select != null)
                {
                    switch (select.type)
                    {
                        case EGoodsType.GetGoodsType:
                            data = helper.GetGoodsType();
                            break;
                        case EGoodsType.GetGoodsByType:
                            data = helper.GetGoods(select.hzflbh, select.bhurl);
                            break;
                        case EGoodsType.GetGoodsByZjm:
                            data = helper.GetGoodsByZJM(select.zjm, select.Pzwh, select.sccj, select.bhurl);
                            break;
                        case EGoodsType.GetZiZhiHuiZhong:
                            data = helper.GetGoodsZiZhi(select.spid);
                            break;
                        case EGoodsType.GetPrintPic:
                            data = helper.GetGoodsImg(select.spid, select.tplx);
                            break;
                        case EGoodsType.ImportPic:
                            data = helper.ImportPic(select.spid, select.zzbh, select.isyz, out msg);
                            break;
                        case EGoodsType.DelPic:
                            data = helper.DelPic(select.spid, select.wzlj, select.bhurl);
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
            Log.Error("商品首营", ex.Message);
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
