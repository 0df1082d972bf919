/*
 * Base page that redirects any request whose session has no dwbh value to the login page before
 * page load.
 */
using System;
using System.Web;
using System.Web.UI;

/// <summary>
/// BasePage 的摘要说明
/// </summary>
public class BasePage : Page
{
    protected override void OnPreLoad(EventArgs e)
    {
        base.OnPreLoad(e);
        if (Session["dwbh"] == null)
        {
            Response.Redirect("~/Login.aspx");
        }   
    }
}
