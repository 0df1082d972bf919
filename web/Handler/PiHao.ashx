<%@ WebHandler Language="C#" Class="PiHaoHandler" %>

using System.Collections.Generic;
using System.Web;

/// <summary>
/// 质检报告（按入库批号）：入库单、批号检索、报告图片上传/盖章导出/删除、上传状态、上传历史
/// </summary>
public class PiHaoHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        if (HttpHelper.IsUpload(context))
        {
            Upload(context);
            return;
        }
        PiHaoSelect select = new GetModelHelper().GetPostModel<PiHaoSelect>(context, out msg);
        if (select != null)
        {
            PiHaoSelectData pihao = new PiHaoSelectData();
            RecordHis his = new RecordHis();
            switch (select.type)
            {
                case Etype.GetPiHao:
                    data = pihao.GetPiHao(select.djbh, select.zjm, select.startTime, select.endTime);
                    break;
                case Etype.PiHaoDan:
                    data = pihao.GetPiHaoMsg(select.spid, select.pihao, select.djbh);
                    break;
                case Etype.PiHaoJianSuo:
                    data = pihao.PihaoJianSuo(select.zjm, select.pihao);
                    break;
                case Etype.PiHaoMX:
                    data = pihao.GetPiHaoMx(select.djbh);
                    break;
                case Etype.PiHaoImgFirst:
                    data = pihao.GetPiHaoImgFirst(select.spid, select.spph);
                    break;
                case Etype.PihaoImgDel:
                    ok = pihao.DelPihaoImg(select.spph, select.wzlj, select.phurl, select.spid, out msg);
                    break;
                case Etype.PihaoImgImport:
                    data = pihao.ImportPiHaoImg(select.spid, select.spph, select.isYZ, out msg);
                    break;
                case Etype.PihaoImgUpLoad:
                    ok = pihao.UpLoadPiHaoImg(context, new Models.sphwimg { spid = select.spid, spph = select.spph }, select.issmwc, out msg);
                    break;
                case Etype.UpdateMx:
                    Models.jh_rkhz hz = null;
                    ok = pihao.UpdateMxState(new Models.jh_rkmx { djbh = select.djbh, spid = select.spid, pihao = select.pihao, is_sc = select.is_sc }, ref hz, out msg);
                    data = hz;
                    break;
                case Etype.UpdateHz:
                    ok = pihao.UpdateHzState(new Models.jh_rkhz { djbh = select.djbh, is_sc = select.is_sc }, out msg);
                    break;
                case Etype.ZjbgHis:
                    data = his.GetZjbgHis(select.zjm, "", select.startTime, select.endTime, out msg);
                    break;
                case Etype.FpHis:
                    data = his.GetFpHis(select.zjm, select.startTime, select.endTime, out msg);
                    break;
                case Etype.ShtxHis:
                    data = his.GetShtxHis(select.zjm, select.startTime, select.endTime, out msg);
                    break;
                case Etype.DwsyHis:
                    data = his.GetDwsyHis(select.zjm, select.startTime, select.endTime, out msg);
                    break;
                case Etype.SpsyHis:
                    data = his.GetSpsyHis(select.zjm, "", select.startTime, select.endTime, out msg);
                    break;
                default:
                    msg = "unknown type";
                    break;
            }
            ok = ok || data != null;
        }
        HttpHelper.WriteResult(context, ok, msg, data);
    }

    /// <summary>
    /// PihaoImgUpLoad（multipart）：表单字段为 sphwimg 的属性名与 issmwc（isEnd），文件为 Files[0]
    /// </summary>
    private static void Upload(HttpContext context)
    {
        string msg;
        bool ok = false;
        Dictionary<string, string> form = new GetModelHelper().GetKeyValue(context, out msg);
        if (form != null)
        {
            string isEnd;
            form.TryGetValue("issmwc", out isEnd);
            ok = new PiHaoSelectData().UpLoadPiHaoImg(context, HttpHelper.FormModel<Models.sphwimg>(form), isEnd, out msg);
        }
        HttpHelper.WriteResult(context, ok, msg, null);
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
