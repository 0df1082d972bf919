/*
 * Pairs a list of items of type T with a settable Count that is not computed from the list's
 * length.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;

/// <summary>
///PictrueHelper 的摘要说明
/// </summary>
public class PictrueHelper<T>
{
    public int Count { get; set; } 
    public List<T> Source { set; get; }
}
