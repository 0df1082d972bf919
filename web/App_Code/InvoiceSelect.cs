/*
 * Holds one set of lookup filters: an EInvoiceType value and text fields, with StartTime and
 * EndTime kept as strings rather than DateTime. It has a single Djsn beside its array form
 * DjsnArr, and SpidArr beside the text Spids, while IsYz is a string.
 */
using System;
using System.Web;
/// <summary>
/// InvoiceSelect 的摘要说明
/// </summary>
public class InvoiceSelect
{
    public EInvoiceType Type { get; set; }
    public string Dwmch { get; set; }
    /// <summary>
    /// 单据编号
    /// </summary>
    public string Djbh { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    public string Pihao { get; set; }
    public string Pihaos { get; set; }
    public string Spids { get; set; }
    public string Flbh { get; set; }
    public int Djsn { get; set; }
    public string Zjm { get; set; }
    public int[] DjsnArr { get; set; }
    public string IsYz { get; set; }
    public string[] SpidArr { get; set; }
    public string Wzjl { get; set; }
    public string FaPiaoHao { get; set; }


}
