<%@ WebHandler Language="C#" Class="AutoPrintHandler" %>

using System.Web;

/// <summary>
/// 自动打印：取出库单所需类型的盖章图片地址，打印后标记出库单已完成
/// </summary>
public class AutoPrintHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        AutoPrintSelect select = new GetModelHelper().GetPostModel<AutoPrintSelect>(context, out msg);
        if (select != null)
        {
            AutoPrintData helper = new AutoPrintData();
            switch (select.Type)
            {
                case EAutoType.GetImg:
                    data = helper.GetImg(select.ImgTypes, select.Djbh, select.IsYz);
                    ok = true;
                    break;
                case EAutoType.ChangeZT:
                    ok = helper.ChangZT(select.Djbh);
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
