using System.Runtime.InteropServices;
using System.Text;

/// <summary>
///Ini 的摘要说明
/// </summary>
public class Ini
{
    private string sPath;
    [DllImport("kernel32")]
    private static extern long WritePrivateProfileString(string section,string key, string val, string filePath);
    [DllImport("kernel32")]
    private static extern int GetPrivateProfileString(string section,string key,string def ,StringBuilder retVal,int size,string filePath);
    public Ini(string path)
	{
        this.sPath = path;
	}
    public Ini()
    {

    }
    public void Writue(string section,string key,string value)
    {
        WritePrivateProfileString(section, key, value, this.sPath);
    }
    public string ReadValue(string section,string key)
    {
        StringBuilder temp = new StringBuilder(255);
        int i = GetPrivateProfileString(section, key, "", temp, 255, sPath);
        return temp.ToString();
    }
}
