using System;
using System.Web;

using System.IO;

    public class Log
    {
        /// <summary>
        /// Set once from the first request's context, so first use outside a request throws.
        /// </summary>
        public static string path = HttpContext.Current.Request.PhysicalApplicationPath + "log";
        public static void Debug(string className, string content)
        {
            WriteLog("DEBUG", className, content);
        }

        public static void Info(string className, string content)
        {
            WriteLog("INFO", className, content);
        }

        public static void Error(string className, string content)
        {
            WriteLog("ERROR", className, content);
        }

        protected static void WriteLog(string type, string className, string content)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Time and file name read the clock separately, so a line written at midnight can go
            // into the next day's file.
            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            string fileName = path + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // Not locked; concurrent writers to the same day's file can collide and throw.
            StreamWriter sw = File.AppendText(fileName);

            string logLine = time + " " + type + " " + className + ": " + content;
            sw.WriteLine(logLine);

            sw.Close();
        }
    }
