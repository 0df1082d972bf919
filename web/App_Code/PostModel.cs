/*
 * Holds posted values with no logic; both arrays stay null unless a caller assigns them.
 */
using System.Web;

/// <summary>
/// PostModel 的摘要说明
/// </summary>
public class PostModel
{
    public string Key { get; set; }
    public string Djbh { get; set; }
    public string[] SpidArr { get; set; }
    public string[] PihaoArr { get; set; }
    public bool Isyz { get; set; }
}
