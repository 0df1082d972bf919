/*
 * Extends T_OtherFile with an EFilesType value and parallel id and name arrays, adding no logic.
 */
using System;
using System.Web;
using Models;

public class OtherFilesSelect : T_OtherFile
{
    public EFilesType Type { get; set; }
    /// <summary>
    /// 文件ID
    /// </summary>
    public int[] IdArr { get; set; }

    public string[] NameArr { get;set; }
}
