<%@ WebHandler Language="C#" Class="InvoiceHandler" %>

using System;
using System.Collections.Generic;
using System.Web;
using Models;

/// <summary>
/// 发票：入库订单、明细、发票号、发票图片（上传、获取、盖章导入、删除）；Flbh "1" 为随货同行
/// </summary>
public class InvoiceHandler : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        string msg;
        object data = null;
        bool ok = false;
        if (HttpHelper.IsUpload(context))
        {
            Dictionary<string, string> form = new SqlHelper().GetKeyValue(context, out msg);
            if (form != null)
            {
                ok = Upload(context, form, out msg);
            }
            HttpHelper.WriteResult(context, ok, msg, data);
            return;
        }
        InvoiceSelect select = new GetModelHelper().GetPostModel<InvoiceSelect>(context, out msg);
        if (select != null)
        {
            InvoiceSelectData helper = new InvoiceSelectData();
            switch (select.Type)
            {
                case EInvoiceType.GetOrder:
                    data = helper.GetRuKuOrder(select.Dwmch, select.Djbh, select.StartTime, select.EndTime);
                    ok = true;
                    break;
                case EInvoiceType.GetPic:
                    data = helper.GetOrderPic(select.Djbh, select.DjsnArr, select.Flbh);
                    ok = true;
                    break;
                case EInvoiceType.ImportPic:
                    data = helper.ImportPic(select.Djbh, select.DjsnArr, select.Flbh, select.IsYz, out msg);
                    ok = msg == "0";
                    break;
                case EInvoiceType.DelPic:
                    if (select.Flbh == ((int)EPicType.SuiHuoTongXing).ToString())
                        ok = new SuiHuoTongXingData().DelPic(select.Wzjl, select.Djbh, select.Flbh, out msg);
                    else
                        ok = helper.DelPic(select.SpidArr, select.Wzjl, select.Djbh, select.Flbh, out msg);
                    break;
                case EInvoiceType.GetMxByZjm:
                    data = helper.GetMxByZjm(select.Zjm, select.Pihao, select.FaPiaoHao);
                    ok = true;
                    break;
                case EInvoiceType.GetFaPiaoHao:
                    data = helper.GetFaPiaoHao(select.Djbh);
                    ok = true;
                    break;
                default:
                    msg = "unknown type";
                    break;
            }
        }
        HttpHelper.WriteResult(context, ok, msg, data);
    }

    /// <summary>
    /// 一张图片对应所发的每个明细（dj_sn、spid、pihao 以逗号分隔，按位置对应）各存一行
    /// </summary>
    private static bool Upload(HttpContext context, Dictionary<string, string> form, out string msg)
    {
        string[] djsns = Field(form, "dj_sn").Split(',');
        string[] spids = Field(form, "spid").Split(',');
        string[] pihaos = Field(form, "pihao").Split(',');
        bool shtx = Field(form, "flbh") == ((int)EPicType.SuiHuoTongXing).ToString();
        List<fapiaoimg> fapiao = new List<fapiaoimg>();
        List<T_Shtximg> shtxList = new List<T_Shtximg>();
        for (int i = 0; i < djsns.Length; i++)
        {
            int djsn;
            int.TryParse(djsns[i].Trim(), out djsn);
            string spid = i < spids.Length ? spids[i].Trim() : "";
            string pihao = i < pihaos.Length ? pihaos[i].Trim() : "";
            if (shtx)
                shtxList.Add(new T_Shtximg { dzyid = Field(form, "dzyid"), djbh = Field(form, "djbh"), dj_sn = djsn, spid = spid, pihao = pihao, rq = Field(form, "rq"), ontime = Field(form, "ontime"), wzjl = Field(form, "wzjl"), phurl = Field(form, "phurl"), flbh = Field(form, "flbh") });
            else
                fapiao.Add(new fapiaoimg { dzyid = Field(form, "dzyid"), djbh = Field(form, "djbh"), dj_sn = djsn, spid = spid, pihao = pihao, rq = Field(form, "rq"), ontime = Field(form, "ontime"), wzjl = Field(form, "wzjl"), phurl = Field(form, "phurl"), flbh = Field(form, "flbh") });
        }
        if (shtx)
            return new SuiHuoTongXingData().UploadPic(context, shtxList, out msg);
        return new InvoiceSelectData().UploadPic(context, fapiao, out msg);
    }

    private static string Field(Dictionary<string, string> form, string name)
    {
        string value;
        return form.TryGetValue(name, out value) && value != null ? value : "";
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
