/*
 * Gives database access plus form and disk helpers. Each get of Helper rereads config.ini under
 * the application root and builds a new SqlSugarClient for SQL Server, so edits to that file apply
 * on the next access. GetKeyValue copies posted form fields into a dictionary and reports failure
 * through msg and a null result. HasSpaceFor and GetHardDiskFreeSpace read free space from local
 * drives through DriveInfo.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data.SqlClient;
using System.Data;
using SqlSugar;
using System.Collections.Specialized;



    public class SqlHelper
    {
        SqlSugarClient helper;
        /// <summary>
        /// One static instance, created when the type initializes; Helper still hands out a fresh
        /// client on every access.
        /// </summary>
        public static readonly SqlHelper GetHelper = new SqlHelper();

        public SqlSugarClient Helper
        {
            get
            {
                string path = System.Web.HttpRuntime.AppDomainAppPath + "config.ini";
                Ini ini = new Ini(path);
                string ip = ini.ReadValue("setting", "ip");
                string dbname = ini.ReadValue("setting", "dbname");
                string lgname = ini.ReadValue("setting", "lgname");
                string lgpwd = ini.ReadValue("setting", "lgpwd");
                // For example, ip ".\SQL" and dbname "db" give "Data Source=.\SQL;Initial
                // Catalog=db;..." followed by the login pair.
                string connectionstring = "Data Source=" + ip + ";Initial Catalog=" + dbname + ";Persist Security Info=True;User ID=" + lgname + ";Password=" + lgpwd + ";";

                // IsAutoCloseConnection makes SqlSugar open and close the connection around each
                // operation.
                return new SqlSugarClient(new ConnectionConfig()
                {
                    ConnectionString = connectionstring,
                    DbType = SqlSugar.DbType.SqlServer,
                    IsAutoCloseConnection = true,
                });
            }
        }

        public Dictionary<string, string> GetKeyValue(HttpContext context, out string msg)
        {
            try
            {
                NameValueCollection form = context.Request.Form;


                Dictionary<string, string> data = new Dictionary<string, string>();
                foreach (var item in form.Keys)
                {
                    // A field name posted more than once appears once in Keys, and Get joins its
                    // values with commas; for example, a=1&a=2 gives "1,2".
                    data.Add(item.ToString(), form.Get(item.ToString()));
                }
                // An empty msg marks success.
                msg = "";
                return data;
            }
            catch (Exception ex)
            {
                Log.Error("获取数据失败", ex.Message);
                msg = "获取数据失败" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// True only when the upload is strictly smaller than the free space on the drive (or the
        /// mount) holding the application root.
        /// </summary>
        public bool HasSpaceFor(HttpPostedFile file)
        {

            string BaseDir = System.Web.HttpRuntime.AppDomainAppPath;//磁盘路径
            long disk = 0;//获取程序所在磁盘（或挂载点）剩余空间
            // The longest matching drive name wins, so a mount point such as C:\data\ beats C:\
            // for a root under it.
            int best = -1;
            foreach (System.IO.DriveInfo drive in System.IO.DriveInfo.GetDrives())
            {
                if (drive.Name.Length > best && BaseDir.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase))
                {
                    best = drive.Name.Length;
                    // If no drive name prefixes the root, disk stays 0 and every upload is
                    // refused.
                    disk = drive.TotalFreeSpace;
                }
            }


            int length = file.ContentLength;//上传文件大小
            return length < disk;
        }


        /// <summary>
        /// 读取硬盘的剩余空间
        /// </summary>
        /// <param name="HardDiskName">硬盘的名称</param>
        /// <returns></returns>
        public long GetHardDiskFreeSpace(string HardDiskName)
        {
            long freeSpace = 0;
            // Takes a bare letter: "D" becomes "D:\".
            HardDiskName = HardDiskName + ":\\";
            System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
            foreach (System.IO.DriveInfo drive in drives)
            {
                // The comparison is ordinal and case-sensitive, so "d" matches no drive.
                if (drive.Name == HardDiskName)
                {
                    freeSpace = drive.TotalFreeSpace;
                }
            }
            // Returns 0 when no drive matches, so HasSpaceFor then reports false for every file.
            return freeSpace;
        }
    }
