/*
 * Reads and writes INI file keys through the Windows kernel32 profile-string functions, against
 * the file path given to the constructor. connsql and connfwq each build their own Ini for
 * config.ini under the application base directory and read keys from its Setting section. connsql
 * turns them into a SQL connection string, and connfwq turns them into an http address.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

    public class Ini
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);
        /// <summary>
        /// Stays null when the parameterless constructor is used; connsql and connfwq never read
        /// it.
        /// </summary>
        private string sPath = null;
        public Ini(string path)
        {
            sPath = path;
        }
        public Ini()
        { }
        public void WriteValue(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, this.sPath);
        }
        public string ReadValue(string section, string key)
        {
            StringBuilder stringBuilder = new StringBuilder(255);
            // The buffer holds 255 characters including the terminator, so longer values come back
            // cut to 254. A missing key returns the "" default.
            GetPrivateProfileString(section, key, "", stringBuilder, 255, this.sPath);
            return stringBuilder.ToString();
        }

        public string connsql()
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine("Current directory {0}", path);
            Ini ini = new Ini(path + "/config.ini");
            string fwqip = ini.ReadValue("Setting", "fwqip");
            string sjkip = ini.ReadValue("Setting", "sjkip");        
            string dkh = ini.ReadValue("Setting", "dkh");
            string username = ini.ReadValue("Setting", "username");
            string password = ini.ReadValue("Setting", "password");
            string database = ini.ReadValue("Setting", "database");
            // sjkip goes in unquoted, while the database, user and password are wrapped in single
            // quotes. The pool is sized from 10 to 500 connections.
            StringBuilder connSql = new StringBuilder("Data Source=" + sjkip
                + ";Initial Catalog='" + database + "';Persist Security Info=True;User ID='" + username + "';Password='" + password + "';max pool size=500;min pool size=10");
            return connSql.ToString();
        }
        public string connfwq()//返回连接web服务地址
        {
            string path = System.AppDomain.CurrentDomain.BaseDirectory;
            Console.WriteLine("Current directory {0}", path);
            Ini ini = new Ini(path + "/config.ini");
            string fwqip = ini.ReadValue("Setting", "fwqip");
            string scdk = ini.ReadValue("Setting", "scdk");
            string httpfwq;
            if (fwqip != ".")
            {
                httpfwq = "http://" + fwqip + ":" + scdk;
            }
            else
            {
                httpfwq = "http://127.0.0.1:" + scdk;
            }
            return httpfwq;
        }
    }
