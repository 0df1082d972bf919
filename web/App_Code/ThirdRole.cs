/*
 * Reads and writes T_ThirdRole login records keyed by user name and Dwbh, and searches them joined
 * with mchk rows where Dwbh equals dwbh. Each method gets a SqlHelper, runs one query or command
 * through its Helper and returns the result, so no state is kept between calls. Login checks, the
 * password change and the searches all filter on user name, password or search text passed in by
 * the caller. Paged searches fill the caller's total by ref.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using Models;

/// <summary>
/// ThirdRole 的摘要说明
/// </summary>
public class ThirdRole
{
    public ThirdRole()
    {
    }

    /// <summary>
    /// 获取登录名称
    /// </summary>
    /// <returns></returns>
    public object GetLgName()
    {
        SqlHelper context = new SqlHelper();
        // Only UserName is projected, so callers get anonymous objects with that single property
        // rather than whole records.
        var data = context.Helper.Queryable<T_ThirdRole>().Select(it => new { it.UserName }).ToList();
        return data;
    }


    /// <summary>
    /// 登录
    /// </summary>
    /// <param name="lgname"></param>
    /// <param name="pwd"></param>
    /// <returns></returns>
    public List<T_ThirdRole> UserLogin(string lgname, string pwd)
    {

        SqlHelper context = new SqlHelper();
        // An empty list means no row matched both name and password. Duplicate rows would all be
        // returned.
        var data = context.Helper.Queryable<T_ThirdRole>().Where(it => it.UserName == lgname && it.Password == pwd).ToList();
        return data;
    }

    /// <summary>
    /// 修改密码
    /// </summary>
    /// <param name="oldPwd"></param>
    /// <param name="newPwd"></param>
    /// <returns></returns>
    public int ChangePwd(string oldPwd, string newPwd, string lgname)
    {

        SqlHelper context = new SqlHelper();
        int output = 0;
        // The old password must match before anything is written. If it doesn't, the method
        // returns 0.
        int count = context.Helper.Queryable<T_ThirdRole>().Where(it => it.UserName == lgname && it.Password == oldPwd).Count();
        if (count > 0)
        {
            T_ThirdRole d = new T_ThirdRole();
            d.UserName = lgname;
            d.Password = newPwd;

            // Only the Password column is written, and rows are matched on UserName alone, so
            // every row with that name changes. The return codes are 0 when the old password is
            // wrong, 1 when the update affected rows and 2 when it affected none.
            output = context.Helper.Updateable<T_ThirdRole>(d).UpdateColumns(it => new { it.Password }).Where(it => it.UserName == lgname).ExecuteCommand();
            if (output > 0)
            {
                output = 1;
            }
            else
            {
                output = 2; //修改失败
            }
        }
        return output;
    }

    /// <summary>
    /// 单位登录判断
    /// </summary>
    /// <param name="lgnname"></param>
    /// <param name="pwd"></param>
    /// <returns></returns>
    public Boolean IsLogin(string lgnname, string pwd, out string msg, out List<T_ThirdRole> obj)
    {

        SqlHelper context = new SqlHelper();
        var re = context.Helper.Queryable<T_ThirdRole>().Where(it => it.UserName == lgnname && it.Password == pwd).ToList();
        // On failure obj is null, not an empty list, so callers must test the return value before
        // using obj.
        if (re.Count <= 0)
        {
            msg = "登录名或密码错误，请重试";
            obj = null;
            return false;
        }
        else
        {
            msg = "登录成功";
            obj = re;
            return true;
        }
    }

    /// <summary>
    /// 添加
    /// </summary>
    /// <param name="dwbh"></param>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public bool Add(string dwbh,string username,string password)
    {
        SqlHelper context = new SqlHelper();
        T_ThirdRole role = new T_ThirdRole() {  Dwbh = dwbh,UserName=username,Password=password };
       // Returns true only when the insert reports more than zero affected rows.
       return context.Helper.Insertable<T_ThirdRole>(role).ExecuteCommand() > 0;
    }
    /// <summary>
    /// 删除
    /// </summary>
    /// <param name="dwbh"></param>
    /// <param name="username"></param>
    /// <returns></returns>
    public bool Delete(string dwbh,string username)
    {
        SqlHelper context = new SqlHelper();
        // A row is removed only when both UserName and Dwbh match. It returns false when nothing
        // matched.
        return context.Helper.Deleteable<T_ThirdRole>().Where(d => d.UserName == username && d.Dwbh == dwbh).ExecuteCommand() > 0;

    }
    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="dwbh"></param>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public bool Update(string dwbh,string username,string password)
    {
        SqlHelper context = new SqlHelper();
        // Sets only Password, on rows matched by UserName and Dwbh together.
        return context.Helper.Updateable<T_ThirdRole>().UpdateColumns(d=>new T_ThirdRole() {  Password=password}).Where(d=>d.UserName==username&&d.Dwbh==dwbh).ExecuteCommand()>0;
    }
    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="dwbh"></param>
    /// <param name="username"></param>
    /// <param name="pageIndex"></param>
    /// <param name="pageSize"></param>
    /// <param name="total"></param>
    /// <returns></returns>
    public object GetThirdRoles(string dwbh,string username,int pageIndex,int pageSize,ref int total)
    {
        SqlHelper context = new SqlHelper();
        // The dwbh argument is used as search text. It matches as a substring of the mchk dwbh,
        // zjm or dwmch, so one input covers all three columns. username is matched as a substring
        // too.
        var list = context.Helper.Queryable<T_ThirdRole,mchk>((d,s)=>d.Dwbh==s.dwbh)
        .Where((it,s)=>(s.dwbh.Contains(dwbh)||s.zjm.Contains(dwbh)||s.dwmch.Contains(dwbh))&&it.UserName.Contains(username))
        .Select((t,s)=>new { t.Dwbh,t.UserName,s.dwmch,s.zjm}).ToPageList(pageIndex,pageSize,ref total);
        return list;
    }

    /// <summary>
    /// 查询所有 关联机构
    /// </summary>
    /// <param name="select"></param>
    /// <param name="total"></param>
    /// <returns></returns>
    public object GetAllThirdRoles(ThirdRoleSelect select,ref int total)
    {
        // Uses the shared SqlHelper.GetHelper instead of a new instance. select.dwmch is matched
        // against both dwmch and zjm.
        SqlHelper context = SqlHelper.GetHelper;
        var list = context.Helper.Queryable<T_ThirdRole, mchk>((t, m) => t.Dwbh == m.dwbh)
            .Where((t,m)=> t.UserName.Contains(select.UserName)&&(m.dwmch.Contains(select.dwmch)||m.zjm.Contains(select.dwmch)))
             .Select((t, m) => new { t.UserName, t.Dwbh, m.dwmch, m.zjm }).ToPageList(select.PageIndex, select.PageSize, ref total);


        return list;
    }
    /// <summary>
    /// 查询所有待选机构
    /// </summary>
    /// <param name="select"></param>
    /// <param name="total"></param>
    /// <returns></returns>
    public object GetAllDwbh(ThirdRoleSelect select,ref int total)
    {
        // Queries mchk alone without checking T_ThirdRole. A row qualifies if dwmch contains
        // select.dwmch or zjm contains select.zjm.
        var db = SqlHelper.GetHelper.Helper.Queryable<mchk>().Where(m=>m.dwmch.Contains(select.dwmch)||m.zjm.Contains(select.zjm));
        var list = db.Select(m => new { m.dwbh, m.dwmch,m.zjm }).ToPageList(select.PageIndex,select.PageSize,ref total);
        return list;

    }




}





/// <summary>
/// Carries search text and paging for the searches above, which read UserName, dwmch, zjm,
/// PageIndex and PageSize.
/// </summary>
public class ThirdRoleSelect
{
    public string dwbh;
    public string username;
    public string dwmch;
    public string zjm;
    public string UserName;
    public string Password;
    /// <summary>
    /// PageIndex and PageSize pass straight to ToPageList.
    /// </summary>
    public int PageIndex;
    public int PageSize;
}
