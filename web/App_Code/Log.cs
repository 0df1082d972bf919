/*
 * Appends timestamped lines at DEBUG, INFO or ERROR level to one log file per day under the
 * application's log folder. Each line reads time, level, class name and text.
 */
using System;
using System.Web;

using System.IO;

    public class Log
    {
        /// <summary>
        /// Computed once, when the class is first used, from the current request, so that first use
        /// must happen while a request is being served.
        /// </summary>
        public static string path = HttpContext.Current.Request.PhysicalApplicationPath + "log";
        private static readonly object locker = new object();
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
            // Created on demand, so the log folder need not exist beforehand.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            string time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");

            // The name is the date alone, so each calendar day starts a new file, and all writers
            // that day share it.
            string fileName = path + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".log";
            // Locked, so that concurrent writers to the same day's file take turns.
            lock (locker)
            {
                StreamWriter sw = File.AppendText(fileName);

                string logLine = time + " " + type + " " + className + ": " + content;
                sw.WriteLine(logLine);

                sw.Close();
            }
        }
    }
