/*
 * Manages qualification category lists in the tables mapped by dwzzlx, spzzlx and T_OtherFileType,
 * with an EZiZhiType value picking the table. GetZiZhiType returns four fixed labels. GetZiZhi,
 * AddZiZhi, UpdateZiZhi and DeleteZiZhi each open their own SqlHelper and switch on the type, so
 * no state is shared between calls. DanWei and GongYingShang both map to dwzzlx, so they read and
 * change the same rows. The write methods report through a bool plus a user-facing msg, and any
 * unhandled type gives null or the "传入类型错误" message.
 */
using System.Collections.Generic;
using Models;

/// <summary>
/// ZiZhiMangerData 的摘要说明
/// </summary>
public class ZiZhiMangerData
{
    public ZiZhiMangerData() {
    }

    /// <summary>
    /// 获取资质分类类型
    /// </summary>
    public object GetZiZhiType()
    {
        // The labels are fixed here and not read from any table, so changing a category name means
        // editing this list.
        List<string> typelist = new List<string>()
        {
             "单位首营", "商品首营", "供应商首营","其他资料"
        };
        return typelist;
    }

    /// <summary>
    /// 根据资质类型获取 资质分类
    /// </summary>
    public object GetZiZhi(EZiZhiType type)
    {
        // A new helper on every call, because the class has no fields to hold a connection.
        SqlHelper sqlHelper = new SqlHelper();
       
        switch (type)
        {
            case EZiZhiType.DanWei:
                // Supplier categories below query this same table, so both cases return identical
                // lists.
                List<dwzzlx> dwlist = sqlHelper.Helper.Queryable<dwzzlx>().ToList();
                return dwlist;
               
            case EZiZhiType.GongYingShang:
                List<dwzzlx> gyslist = sqlHelper.Helper.Queryable<dwzzlx>().ToList();
                return gyslist;

            case EZiZhiType.Goods:
                List<spzzlx> splist = sqlHelper.Helper.Queryable<spzzlx>().ToList();
                return splist;

            case EZiZhiType.OtherFile:
                // Other-file categories live in their own table, separate from the image-backed
                // ones.
                List<T_OtherFileType> flist = sqlHelper.Helper.Queryable<T_OtherFileType>().ToList();
                return flist;
        }
        // Reached for any enum value without a case, so callers must expect null.
        return null;
    }

    /// <summary>
    /// Adds a category with a fresh GUID zzid and the given number and name. It returns true only
    /// when the insert affected a row, and msg always carries text for the user.
    /// </summary>
    public  bool AddZiZhi(EZiZhiType type,string zzbh,string zzname, out string msg)
    {
        SqlHelper sqlHelper = new SqlHelper();
        switch (type)
        {
            case EZiZhiType.DanWei:
               // The duplicate check is by zzbh within dwzzlx. Because suppliers share this table,
               // a number taken under either type blocks the other.
               int  dwCount = sqlHelper.Helper.Queryable<dwzzlx>().Where(a => a.zzbh == zzbh).Count();
                if(dwCount>0)
                {
                    msg = "当前资质编号已存在不能重复添加。";
                    return false;
                }
                dwzzlx dwobj = new dwzzlx();
                // The generated zzid is the key that UpdateZiZhi and DeleteZiZhi later take.
                dwobj.zzid = System.Guid.NewGuid().ToString();
                dwobj.zzbh = zzbh;
                dwobj.zzname = zzname;
               int  addResultDW = sqlHelper.Helper.Insertable<dwzzlx>(dwobj).ExecuteCommand();
                // ExecuteCommand returns the affected row count: 1 means success and 0 gives
                // "操作失败".
                msg = addResultDW > 0 ? "操作成功" : "操作失败";
                return addResultDW > 0;

            case EZiZhiType.GongYingShang:
                // Same table and same check as the DanWei case.
                int gysCount = sqlHelper.Helper.Queryable<dwzzlx>().Where(a => a.zzbh == zzbh).Count();
                if (gysCount > 0)
                {
                    msg = "当前资质编号已存在不能重复添加。";
                    return false;
                }
                dwzzlx gysobj = new dwzzlx();
                gysobj.zzid = System.Guid.NewGuid().ToString();
                gysobj.zzbh = zzbh;
                gysobj.zzname = zzname;
                int addResultGYS = sqlHelper.Helper.Insertable<dwzzlx>(gysobj).ExecuteCommand();
                msg = addResultGYS > 0 ? "操作成功" : "操作失败";
                return addResultGYS > 0;

            case EZiZhiType.Goods:

                // Goods numbers are unique only within spzzlx, so they may repeat a unit
                // category's number.
                int spCount = sqlHelper.Helper.Queryable<spzzlx>().Where(a => a.zzbh == zzbh).Count();
                if (spCount > 0)
                {
                    msg = "当前资质编号已存在不能重复添加。";
                    return false;
                }
                spzzlx spobj = new spzzlx();
                spobj.zzid = System.Guid.NewGuid().ToString();
                spobj.zzbh = zzbh;
                spobj.zzname = zzname;
                int addResultSP = sqlHelper.Helper.Insertable<spzzlx>(spobj).ExecuteCommand();
                msg = addResultSP > 0 ? "操作成功" : "操作失败";
                return addResultSP > 0;

            case EZiZhiType.OtherFile:
                // Other-file numbers are checked only against T_OtherFileType.
                int fileCount = sqlHelper.Helper.Queryable<T_OtherFileType>().Where(a => a.zzbh == zzbh).Count();
                if (fileCount > 0)
                {
                    msg = "当前资质编号已存在不能重复添加。";
                    return false;
                }
                T_OtherFileType fileobj = new T_OtherFileType();
                fileobj.zzid = System.Guid.NewGuid().ToString();
                fileobj.zzbh = zzbh;
                fileobj.zzname = zzname;
                int addResultF = sqlHelper.Helper.Insertable<T_OtherFileType>(fileobj).ExecuteCommand();
                msg = addResultF > 0 ? "操作成功" : "操作失败";
                return addResultF > 0;

        }
        // Only enum values with no case above end here, for example an integer cast to EZiZhiType.
        msg = "传入类型错误";
        return false;
    }

    /// <summary>
    /// Renames the category found by zzid. zzbh is left unchanged, so images whose tplx holds that
    /// number stay attached.
    /// </summary>
    public bool UpdateZiZhi(EZiZhiType type, string zzname, string zzid, out string msg)
    {
        SqlHelper sqlHelper = new SqlHelper();
        switch (type)
        {
            case EZiZhiType.DanWei:
                // Loads the whole row and writes it back with only zzname changed.
                dwzzlx dwszObj = sqlHelper.Helper.Queryable<dwzzlx>().Where(a => a.zzid == zzid).First();
                dwszObj.zzname = zzname;
                int dwUpdateResult = sqlHelper.Helper.Updateable<dwzzlx>(dwszObj).ExecuteCommand();
                msg = dwUpdateResult > 0 ? "操作成功" : "操作失败";
                return dwUpdateResult > 0;


            case EZiZhiType.GongYingShang:
                // Supplier categories are renamed in the shared dwzzlx table.
                dwzzlx gysszObj = sqlHelper.Helper.Queryable<dwzzlx>().Where(a => a.zzid == zzid).First();
                gysszObj.zzname = zzname;
                int gysUpdateResult = sqlHelper.Helper.Updateable<dwzzlx>(gysszObj).ExecuteCommand();
                msg = gysUpdateResult > 0 ? "操作成功" : "操作失败";
                return gysUpdateResult > 0;

            case EZiZhiType.Goods:
                spzzlx spszObj = sqlHelper.Helper.Queryable<spzzlx>().Where(a => a.zzid == zzid).First();
                spszObj.zzname = zzname;
                int spUpdateResult = sqlHelper.Helper.Updateable<spzzlx>(spszObj).ExecuteCommand();
                msg = spUpdateResult > 0 ? "操作成功" : "操作失败";
                return spUpdateResult > 0;

            case EZiZhiType.OtherFile:
                // Other-file types are renamed the same way in their own table.
                T_OtherFileType fiszObj = sqlHelper.Helper.Queryable<T_OtherFileType>().Where(a => a.zzid == zzid).First();
                fiszObj.zzname = zzname;
                int fileUpdateResult = sqlHelper.Helper.Updateable<T_OtherFileType>(fiszObj).ExecuteCommand();
                msg = fileUpdateResult > 0 ? "操作成功" : "操作失败";
                return fileUpdateResult > 0;
        }
        // Unhandled type: nothing is changed.
        msg = "传入类型错误";
        return false;
    }


    /// <summary>
    /// 删除资质
    /// </summary>
    public bool DeleteZiZhi(EZiZhiType type,string zzid,string zzbh,out string msg)
    {
        // Deletion is refused while dependent records exist, so no image or file is left pointing
        // at a missing category.
        SqlHelper sqlHelper = new SqlHelper();
        int delResult;
        switch (type)
        {
            case EZiZhiType.DanWei:
                // The image check matches dwimg.tplx to zzbh, but the delete matches zzid, so
                // callers must pass the number and id of the same category.
                int dwimgCount = sqlHelper.Helper.Queryable<dwimg>().Where(a => a.tplx == zzbh).Count();
                if(dwimgCount>0)
                {
                    msg = "当前资质存在图片，不能删除";
                    return false;
                }
                delResult = sqlHelper.Helper.Deleteable<dwzzlx>().Where(a => a.zzid == zzid).ExecuteCommand();
                msg = delResult > 0 ? "操作成功" : "操作失败";
                return delResult > 0;
               

            case EZiZhiType.GongYingShang:
                // Supplier categories are checked against the same dwimg table as unit categories.
                int gysimgCount = sqlHelper.Helper.Queryable<dwimg>().Where(a => a.tplx == zzbh).Count();
                if (gysimgCount > 0)
                {
                    msg = "当前资质存在图片，不能删除";
                    return false;
                }
                delResult = sqlHelper.Helper.Deleteable<dwzzlx>().Where(a => a.zzid == zzid).ExecuteCommand();
                msg = delResult > 0 ? "操作成功" : "操作失败";
                return delResult > 0;

            case EZiZhiType.Goods:
                // Goods categories are guarded by spimg rows whose tplx equals zzbh.
                int spimgCount = sqlHelper.Helper.Queryable<spimg>().Where(a => a.tplx == zzbh).Count();
                if (spimgCount > 0)
                {
                    msg = "当前资质存在图片，不能删除";
                    return false;
                }
                delResult = sqlHelper.Helper.Deleteable<spzzlx>().Where(a => a.zzid == zzid).ExecuteCommand();
                msg = delResult > 0 ? "操作成功" : "操作失败";
                return delResult > 0;

            case EZiZhiType.OtherFile:
                // Here the link is T_OtherFile.Flbh compared with zzid, so zzbh is not used in
                // this branch.
                int fimgCount = sqlHelper.Helper.Queryable<T_OtherFile>().Where(a => a.Flbh == zzid).Count();
                if (fimgCount > 0)
                {
                    msg = "当前资质存在图片，不能删除";
                    return false;
                }
                // Removes the type row only after no file references it.
                delResult = sqlHelper.Helper.Deleteable<T_OtherFileType>().Where(a => a.zzid == zzid).ExecuteCommand();
                msg = delResult > 0 ? "操作成功" : "操作失败";
                return delResult > 0;
        }
        // Unhandled type: nothing is deleted.
        msg = "传入类型错误";
        return false;
    }
}
