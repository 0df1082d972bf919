<%@ WebHandler Language="C#" Class="ThirdRequestHandler" %>

using System.Web;
using System.Web.SessionState;

/// <summary>
/// 外送单位查询（须登录：Session["dwbh"]）：1发票,2随货同行,3质检报告,4商品首营；按单据只查本单位的单据
/// </summary>
public class ThirdRequestHandler : IHttpHandler, IRequiresSessionState
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object rows = null;
        int total = 0;
        string dwbh = context.Session["dwbh"] as string;
        if (dwbh == null)
        {
            HttpHelper.WriteResult(context, false, "请先登录", null);
            return;
        }
        ThirdRequest r = new GetModelHelper().GetPostModel<ThirdRequest>(context, out msg);
        if (r != null)
        {
            ThirdRequestData d = new ThirdRequestData();
            bool byDjbh = !string.IsNullOrEmpty(r.djbh);
            switch (r.type)
            {
                case "1":
                    rows = byDjbh ? d.GetFpDjbh(r.djbh, r.start, r.end, dwbh, r.pageIndex, r.pageSize, ref total)
                        : d.GetFpSp(r.spmch, r.pihao, r.shengccj, r.pageIndex, r.pageSize, ref total);
                    break;
                case "2":
                    rows = byDjbh ? d.GetShtxDjbh(r.djbh, r.start, r.end, dwbh, r.pageIndex, r.pageSize, ref total)
                        : d.GetShtxSp(r.spmch, r.pihao, r.shengccj, r.pageIndex, r.pageSize, ref total);
                    break;
                case "3":
                    rows = byDjbh ? d.GetZjbgDjbh(r.djbh, r.start, r.end, dwbh, r.pageIndex, r.pageSize, ref total)
                        : d.GetZjbgSp(r.spmch, r.pihao, r.shengccj, r.pageIndex, r.pageSize, ref total);
                    break;
                case "4":
                    rows = d.GetSpsySp(r.spmch, r.pihao, r.shengccj, r.pageIndex, r.pageSize, ref total);
                    break;
                default:
                    msg = "unknown type";
                    break;
            }
        }
        HttpHelper.WriteResult(context, rows != null, msg, rows == null ? null : new { rows = rows, total = total });
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
