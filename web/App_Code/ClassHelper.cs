/*
 * Generates a model class file for a database table with SqlSugar's DbFirst generator, writing it
 * into App_Code\Models under the Models namespace and skipping any table whose <table>.cs file
 * already exists there.
 */
using System.IO;
using System.Web;

public class ClassHelper
{
    public ClassHelper()
    {
    }

    /// <summary>
    /// 生成MODEL类
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="name"></param>
    public static void CreateClass(string tableName, string name)
    {
        string path = HttpRuntime.AppDomainAppPath + "App_Code\\Models\\";

        SqlHelper helper = new SqlHelper();
        string fileName = tableName + ".cs";
        if (!File.Exists(path + fileName))
        {
            helper.Helper.DbFirst.Where(tableName).CreateClassFile(path, "Models");
        }
    }
}
