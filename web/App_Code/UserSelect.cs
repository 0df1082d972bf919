using System;
using Models;
/// <summary>
/// UserSelect 的摘要说明
/// </summary>
public class UserSelect: cb_User
{
	

    public EUserType Type { get; set; }
    /// <summary>
    /// Zjm is a separate property from the inherited lowercase zjm.
    /// </summary>
    public string Zjm { get; set; }
}
