/*
 * Queries customer, category, certificate-type and image records through the SqlSugar client on
 * SqlHelper, and manages the image files behind those records. GetZiZhi counts the stored images
 * for one yjbh by certificate type, and GetPic lists those images newest first. ImportImg passes
 * each image file to YinZhangHelper.AddWaterPic and returns paths under syPic/. UpLoadPic saves a
 * posted file into uploadimg under the application root, inserts its dwimg row and flags the
 * matching mchk_hz rows; DelDanWeiPic deletes a row and then its file. Each method creates its own
 * SqlHelper, so no state is shared between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Web;
using System.IO;
using Models;
using SqlSugar;



   public class DanWeiShouYingData
    {

        /// <summary>
        /// Returns the hzfamx rows whose hzcode equals the argument, with every field trimmed
        /// except beiz, which is passed through as stored.
        /// </summary>
        public object GetCustomerType(string hzcode)
        {
            SqlHelper helper = new SqlHelper();
            var res = helper.Helper.Queryable<hzfamx>().Where(a => a.hzcode == hzcode)
                .Select(a => new { hzcode = a.hzcode.Trim(), hzflbh = a.hzflbh.Trim(), hzflchina = a.hzflchina.Trim(), beiz  = a.beiz } )
                .ToList();
            return res;
        }

        /// <summary>
        /// Both branches keep mchk_hz rows whose danwbh starts with the trimmed khflbh and where
        /// zjm occurs in dwmch, zjm or danwbh, sorted by dwmch; for example, khflbh "01 " matches
        /// danwbh "0105". khflbh must not be null, because Trim is called on it. When isSc is "Y",
        /// a left join to dwimg on yjbh keeps only rows whose joined wzlj is null or empty, which
        /// includes customers with no dwimg row at all; any other isSc value skips the join.
        /// </summary>
        public object GetCustomer(string khflbh,string zjm,string isSc)
        {
            if (isSc == "Y")
            {
                SqlHelper helper = new SqlHelper();
                    var res = helper.Helper.Queryable<mchk_hz,dwimg>((a,s) => new object[]{
                    JoinType.Left,a.yjbh==s.yjbh
                })
                    .Where((a, s) => SqlFunc.StartsWith(a.danwbh, khflbh.Trim())
                    && (a.dwmch.Contains(zjm) || a.zjm.Contains(zjm) || a.danwbh.Contains(zjm))
                    && SqlFunc.IsNullOrEmpty(s.wzlj)
                    )
                    .OrderBy((a,s) => a.dwmch)
                    .ToList();
                return res;
            }
            else
            {
                SqlHelper helper = new SqlHelper();
                var res = helper.Helper.Queryable<mchk_hz>()
                    .Where(a => SqlFunc.StartsWith(a.danwbh, khflbh.Trim())
                    && (a.dwmch.Contains(zjm) || a.zjm.Contains(zjm) || a.danwbh.Contains(zjm)) 
                    )
                    .OrderBy(a => a.dwmch)
                    .ToList();
                return res;
            }
        }

        /// <summary>
        /// Uses the same text match with no prefix filter, keeps only rows whose isjh equals the
        /// literal shown, and sorts by dwmch in descending order.
        /// </summary>
        public object GetCustomerByZjm(string zjm)
        {
            SqlHelper helper = new SqlHelper();
            var res = helper.Helper.Queryable<mchk_hz>()
                .Where(a => (a.dwmch.Contains(zjm) || a.zjm.Contains(zjm) || a.danwbh.Contains(zjm))
                    && a.isjh == "是"
                    )
                .OrderBy(a => a.dwmch, OrderByType.Desc)
                .ToList();
            return res;
        }

        public object GetZiZhi(string yjbh)
        {
            SqlHelper helper = new SqlHelper();
            // Loads every certificate type and this yjbh's images, then counts matches in memory.
            var dic = helper.Helper.Queryable<dwzzlx>().ToList();
            var picList = helper.Helper.Queryable<dwimg>().Where(d => d.yjbh == yjbh).ToList();
            // For each type, ok is the number of images whose trimmed tplx equals the trimmed
            // zzbh, so 0 means none are stored; for example, two images with tplx "03 " give ok =
            // 2 for zzbh "03".
            var res = dic.Select(a => new {ok =  picList.Where(b => b.yjbh == yjbh && a.zzbh.Trim() == b.tplx.Trim() ).Count(), zzbh = a.zzbh, zzid = a.zzid,zzname = a.zzname  }).OrderBy(a => a.zzbh).ToList();
            return res;
        }

        public object GetPic(string yjbh, string zzbh)
        {
            SqlHelper helper = new SqlHelper();
            var list = helper.Helper.Queryable<dwimg>().Where(a => a.yjbh == yjbh && a.tplx == zzbh).ToList();
            // Sorting happens in memory after the query, and the result is a lazy sequence over
            // the loaded list.
            return list.OrderByDescending(d => d.ontime);
        }

        public object ImportImg(string yjbh, string zzbh, string isYz,out string msg)
        {
            SqlHelper helper = new SqlHelper();
            // This query runs outside the try block, so a database error propagates to the caller
            // instead of being reported through msg.
            var list = helper.Helper.Queryable<dwimg>().Where(a => a.yjbh == yjbh && a.tplx == zzbh).ToList();
            try
            {
                YinZhangHelper yinZhangHelper = new YinZhangHelper();
                GetModelHelper ghelper = new GetModelHelper();
                foreach (var p in list)
                {
                    string path = ghelper.ReturnPath(p.wzlj);
                    // The blank 829x1169 bitmap is only a placeholder, disposed before the file
                    // replaces it; when the file is missing the image is skipped and the entry is
                    // still returned.
                    Image photoImage = new Bitmap(829, 1169);
                    try
                    {
                        if (File.Exists(path))
                        {
                            photoImage.Dispose();
                            photoImage = Image.FromFile(path,true);
                            yinZhangHelper.AddWaterPic(photoImage, EPictureType.gz,p.bhurl,isYz == "Y");
                        }
                    }
                    finally
                    {
                        photoImage.Dispose();
                    }
                }
                // msg is "0" only when every row has been processed; the first exception ends the
                // loop, and msg then carries that exception's message.
                msg = "0";
            }
            catch (Exception ex)
            {
                msg = "图片操作失败" + ex.Message;
            }
            // The returned paths are built from every row, including rows whose file was missing
            // or whose processing failed.
            GetModelHelper modelHelper = new GetModelHelper();
            string ip = modelHelper.ReturnIp();
            ip = ip + "syPic/";
            return list.Select(a => new { path = ip + a.bhurl }).ToList();
        }

        public bool UpLoadPic(HttpContext httpContext, dwimg obj, string isEnd ,out string msg)
        {
            bool isok = false;
            try
            {
                SqlHelper helper = new SqlHelper();
                // Only the first posted file is used; when no file is posted this throws, the
                // catch handles it, and the method returns false.
                HttpPostedFile file = httpContext.Request.Files[0];
                // Backslashes are turned into slashes so that GetFileName drops any client folder
                // part; for example, "C:\pics\a.jpg" becomes "a.jpg".
                string filename = Path.GetFileName(file.FileName.Replace('\\', '/'));
                string serverPath = HttpRuntime.AppDomainAppPath + "\\uploadimg\\";
                if (!Directory.Exists(serverPath))
                {
                    Directory.CreateDirectory(serverPath);
                }
                // The checks run in order: file type, then a name clash on disk, then free space;
                // only the first failing check sets msg.
                if (!IsImageFileName(filename))
                {
                    msg = "图片格式不支持，上传失败";
                    isok = false;
                }
                else if (File.Exists(serverPath + filename))
                {
                    msg = "存在相同名称的图片，请重命名后重新上传";
                    isok = false;
                }
                else if (helper.HasSpaceFor(file))
                {
                    // The file is saved under its own name; a name already taken is refused above.
                    file.SaveAs(serverPath + filename);
                    // obj is inserted as the caller filled it in.
                    int res = helper.Helper.Insertable(obj).ExecuteCommand();
                    Models.mchk_hz hz = new mchk_hz();
                    hz.is_sm = "是";
                    hz.is_smwc = isEnd;
                    // Every mchk_hz row with obj.yjbh gets is_sm set to the literal and is_smwc
                    // set to isEnd; only these two columns are written, and this runs before res
                    // is checked.
                    helper.Helper.Updateable<mchk_hz>(hz).UpdateColumns(a => new { a.is_sm, a.is_smwc }).Where(a => a.yjbh == obj.yjbh).ExecuteCommand();
                    if (res > 0)
                    {
                        msg = "图片上传成功";
                        isok = true;
                    }
                    else
                    {
                        msg = "数据库操作失败";
                        isok = false;
                    }
                }
                else
                {
                    msg = "内存空间已满，上传失败，请清理空间";
                    isok = false;
                }
            }
            catch (Exception ex)
            {
                // Only exceptions are logged; rejections that end in a message are not.
                Log.Error("单位资质图片", ex.Message);
                msg = "图片上传出错" + ex.Message;
                isok = false;
            }
            return isok;
        }

        /// <summary>
        /// Accepts a name when "*" plus its extension equals, ignoring case, one entry in any
        /// installed decoder's semicolon-separated FilenameExtension list; for example, "a.png" is
        /// tested as "*.png". Names with no extension are rejected.
        /// </summary>
        private static bool IsImageFileName(string filename)
        {
            string ext = Path.GetExtension(filename);
            if (string.IsNullOrEmpty(ext))
            {
                return false;
            }
            string pattern = "*" + ext;
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageDecoders())
            {
                foreach (string p in (codec.FilenameExtension ?? "").Split(';'))
                {
                    if (string.Equals(p.Trim(), pattern, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool DelDanWeiPic(string yjbh,string wzlj)
        {
            SqlHelper helper = new SqlHelper();
            // First() runs before the delete, so a missing row returns false here and nothing is
            // deleted; the lookup also supplies the path of the file to remove.
            var p = helper.Helper.Queryable<dwimg>().Where(a => a.yjbh == yjbh && a.wzlj == wzlj).First();
            if (p == null)
                return false;
            // The delete uses the same key as the lookup, so several matching rows may all be
            // removed, while only the first row's file path is used.
            int res = helper.Helper.Deleteable<dwimg>().Where(a => a.yjbh == yjbh && a.wzlj == wzlj).ExecuteCommand();
            GetModelHelper getModelHelper = new GetModelHelper();
            string path = getModelHelper.ReturnPath(p.wzlj);
            // The file is removed only when rows were deleted; a file that is already missing
            // still gives true.
            if (res > 0)
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                return true;
            }
            else
                return false;
        }

    }
