/*
 * Builds an image viewer on first load from the rows of the Proc_Zjgb stored procedure. The rows
 * become two maps, image path to zzbh and zzbh to zzname. These maps fill numbered links, the
 * starting image, a list of paths tagged by zzbh, and a category dropdown. Each is written as raw
 * HTML into controls with static client ids, and any exception is shown as a browser alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data;
using SqlSugar;
 
public partial class ShowImage : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            return;
        }
        string type = Request.QueryString["type"];
        string cont = Request.QueryString["cont"];
        string bh = Request.QueryString["bh"];
        // Only an empty type stops here; a missing type is null, continues, and is sent as an
        // empty string.
        if (type == "")
        {
            return;
        }
        try
        {
            SqlHelper helper = new SqlHelper();
 
            DataRow[] rows= helper.Helper.Ado.GetDataTable("exec Proc_Zjgb @type=@type,@bh=@bh,@cont=@cont",
                new SugarParameter("@type", type ?? ""),
                new SugarParameter("@bh", bh ?? ""),
                new SugarParameter("@cont", cont ?? "")).Select();
 
            // Distinct compares both fields, so one path with two zzbh values makes ToDictionary
            // throw, which the catch reports.
            Dictionary<string, string> paths = rows.Select(d => new { key = d["zzbh"].ToString(), value = d["wzlj"].ToString() }).Distinct().ToDictionary(d => d.value, d => d.key);
            Dictionary<string, string> categories = rows.Select(d => new { key = d["zzbh"].ToString(), value = d["zzname"].ToString() }).Distinct().ToDictionary(d => d.key, d => d.value);
            StringBuilder sb1 = new StringBuilder();
            int i=1;
            string imgsrc="";
            foreach (string key in paths.Keys)
            {
                // The first enumerated path becomes the starting image; with no rows imgsrc stays
                // empty.
                if(i == 1)
                {
                  imgsrc = key; 
                }
                sb1.Append("<a class=\"num\"  title=\"" + key + "\" onclick=\"GetNum(this)\">" + (i++).ToString() + "</a>");
            }
            pageOne.InnerHtml = sb1.ToString();
          
            imgS.ClientIDMode =System.Web.UI.ClientIDMode.Static;
            imgS.Src = imgsrc;
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in paths)
            {
                // The class is li plus the zzbh, so zzbh 3 gives class li3.
                sb.Append("<li class=\"li" + pair.Value + "\">" + pair.Key + "</li>");
            }
            source.InnerHtml = sb.ToString();
            source.ClientIDMode = ClientIDMode.Static;
            StringBuilder sbCmb = new StringBuilder("<select><option value=\"\">全部分类</option>");
            foreach (KeyValuePair<string, string> pair in categories)
            {
                sbCmb.Append("<option value=\"" + pair.Key + "\">" + pair.Value + "</option>");
            }
            sbCmb.Append("</select>");
            Cmb.InnerHtml = sbCmb.ToString();
            Cmb.ClientIDMode = ClientIDMode.Static;
        }
        catch (Exception ex)
        {
            // The message is encoded so quotes in it cannot end the script string.
            Response.Write("<script>alert('" + HttpUtility.JavaScriptStringEncode(ex.Message) + "')</script>");
        }
 
    }
}
