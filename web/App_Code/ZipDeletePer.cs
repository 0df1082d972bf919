using System;
using System.Web;
using System.IO;
using System.Threading;

/// <summary>
/// Hourly cleanup of ZipFolder: removes zips whose name time is at least one day old.
/// </summary>
public class ZipDeletePer
{
    private static Timer timer;

    public static void Start()
    {
        // The timer is kept in a static field so it stays referenced and keeps firing.
        timer = new Timer((d) =>
        {
            DateTime oneDayAgo = DateTime.Now.AddDays(-1);

            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZipFolder");
            if (Directory.Exists(path))
            {
                DirectoryInfo info = new DirectoryInfo(path);
                foreach (FileInfo fileinfo in info.GetFiles())
                {
                    try
                    {
                        // Expects names like "x_yyyyMMddHHmmssfff.zip" (GetImageData); names
                        // without an underscore or with an unparsable time throw and are skipped
                        // by the empty catch.
                        string stamp = Path.GetFileNameWithoutExtension(fileinfo.Name).Split('_')[1];
                        if (DateTime.ParseExact(stamp, "yyyyMMddHHmmssfff", null) <= oneDayAgo)
                        {
                            fileinfo.Delete();
                        }
                    }
                    catch { }
                }
            }
        });

        // First run is immediate (due time 0), then every 3,600,000 ms, i.e. once an hour.
        timer.Change(0, 3600000);
    }

    public static void Write(string title, string msg)
    {
    }
}
