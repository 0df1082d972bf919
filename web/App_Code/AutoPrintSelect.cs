/*
 * Holds auto-print selection criteria as settable properties: a type, image types, one Djbh or a
 * list, IsYz, and a string time range.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// AutoPrintSelect 的摘要说明
/// </summary>
public class AutoPrintSelect
{
    public EAutoType Type { get; set; }
    public List<EImgType> ImgTypes { get; set; }
    public List<string> DjbhList { get; set; }
    public string Djbh { get; set; }
    public string IsYz { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }


}
