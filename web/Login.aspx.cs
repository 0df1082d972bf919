/*
 * Code-behind for the login page; its load handler runs no logic.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
 
public partial class Login : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
 
    }
}
