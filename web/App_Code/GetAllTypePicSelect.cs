/*
 * Carries filter values with no logic of its own: single strings, string arrays, an EGetPicType,
 * and an EPicType both alone and as a list. All checking falls to whatever code reads it.
 */
using System;
using System.Collections.Generic;
using System.Web;

/// <summary>
/// GetAllTypePicSelect 的摘要说明
/// </summary>
public class GetAllTypePicSelect
{
    public EGetPicType Type { get; set; }
    public string Djbh { get; set; }
    public string Pihao { get; set; }
    public string Shengccj { get; set; }
    public string Zjm { get; set; }
    /// <summary>
    /// StartTime, EndTime, Ksrq and Jsrq are plain strings, so no date format is enforced here.
    /// </summary>
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    /// <summary>
    /// No defaults are set, so every array and FlbhList stay null until assigned.
    /// </summary>
    public string[] DjbhArr { get; set; }
    public string[] PihaoArr { get; set; }
    public string[] PiciArr { get; set; }
    public string[] SpidArr { get; set; }
    public string[] FlbhArr { get; set; }
    public EPicType Flbh { get; set; }
    public List<EPicType> FlbhList { get; set; }
    public string IsYz { get; set; }
    public string Ksrq { get; set; }
    public string Jsrq { get; set; }
}
