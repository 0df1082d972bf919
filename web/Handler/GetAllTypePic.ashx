<%@ WebHandler Language="C#" Class="GetAllTypePicHandler" %>

using System.Web;

/// <summary>
/// 销售订单：按单号或单位查订单、商品批号、订单明细，以及明细的质检报告、发票、随货同行图片
/// </summary>
public class GetAllTypePicHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        GetAllTypePicSelect select = new GetModelHelper().GetPostModel<GetAllTypePicSelect>(context, out msg);
        if (select != null)
        {
            GetAllTypePictureData helper = new GetAllTypePictureData();
            switch (select.Type)
            {
                case EGetPicType.GetOrderDjbh:
                    data = helper.GetDjbh(select.Djbh, select.Ksrq, select.Jsrq);
                    ok = true;
                    break;
                case EGetPicType.GetMessage:
                    data = helper.GetMessage(select.Pihao, select.Shengccj, select.Zjm);
                    ok = true;
                    break;
                case EGetPicType.GetOrderMX:
                    data = helper.GetOrderMX(select.Djbh, select.Pihao, select.Shengccj, select.Zjm);
                    ok = true;
                    break;
                case EGetPicType.GetPictureHZ:
                    data = helper.GetPic(select.DjbhArr, select.SpidArr, select.PiciArr, select.PihaoArr, select.FlbhList, out msg);
                    ok = data != null;
                    break;
                case EGetPicType.ImportPic:
                    data = helper.ImportPic(select.DjbhArr, select.SpidArr, select.PiciArr, select.PihaoArr, select.FlbhList, select.IsYz, out msg);
                    ok = data != null;
                    break;
                case EGetPicType.GetPicture:
                    data = helper.ShowPic(select.DjbhArr, select.SpidArr, select.PiciArr, select.PihaoArr, select.Flbh);
                    ok = data != null;
                    break;
                default:
                    msg = "unknown type";
                    break;
            }
        }
        HttpHelper.WriteResult(context, ok, msg, data);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
