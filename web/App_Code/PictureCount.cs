/*
 * Bundles three lists of PictrueHelper groups, one for each image record type: fapiaoimg in
 * FaPiao, T_Shtximg in SuiHuo and sphwimg in Zjbg.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using Models;

/// <summary>
///PictureCount 的摘要说明
/// </summary>
public class PictureCount
{
    public List<PictrueHelper<fapiaoimg>> FaPiao { get; set; }
    public List<PictrueHelper<T_Shtximg>> SuiHuo { get; set; }
    public List<PictrueHelper<sphwimg>> Zjbg { get; set; }

}
