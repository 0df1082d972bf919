/*
 * Page code-behind deriving from BasePage; its load handler is empty, so no page logic is defined
 * here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;
using System.Data.SqlClient;
///<summary>
///外送单位 首检报告
///</summary>
public partial class Menu_ThirdpartyDownload_ZjbgForSp : BasePage
{
    /// <summary>
    /// Left empty, so loading the page runs nothing of its own.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
