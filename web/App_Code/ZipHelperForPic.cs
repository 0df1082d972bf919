/*
 * Prepares and packages images. CopyFile empties a CopyFile folder under the application root,
 * then resolves each FileModel.Path to a local file with GetModelHelper.ReturnPath and hands every
 * existing image to ImageHelper.AddWaterPic. ZipDirectory writes a zip of a folder, and ZipStep
 * walks it recursively, naming entries by their path relative to that folder. FileModel carries
 * the URL and the file name for each image.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Web;
using ICSharpCode.SharpZipLib.Checksum;


public class ZipHelperForPic
{
    //删除文件夹下所有文件
    public void DeleteFolder(string dir)
    {
        // This empties dir but keeps dir itself. The read-only flag is cleared first because
        // File.Delete refuses read-only files.
        foreach (string d in Directory.GetFileSystemEntries(dir))
        {
            if (File.Exists(d))
            {
                FileInfo fi = new FileInfo(d);
                if (fi.Attributes.ToString().IndexOf("ReadOnly") != -1)
                    fi.Attributes = FileAttributes.Normal;
                File.Delete(d);//直接删除其中的文件                   
            }
            else
            {
                DirectoryInfo d1 = new DirectoryInfo(d);
                // Subfolders are emptied first because Directory.Delete without the recursive flag
                // only removes empty directories.
                if (d1.GetFileSystemInfos().Length != 0)
                {
                    DeleteFolder(d1.FullName);////递归删除子文件夹
                }
                Directory.Delete(d);
            }
        }
    }

    public void CopyFile(List<FileModel> files, EYinZhangType type, bool isyz)
    {
        try
        {
            // Every call starts from an empty folder: it is created if absent, otherwise its
            // contents are deleted.
            string path =HttpRuntime.AppDomainAppPath + @"CopyFile\";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            else
            {
                DeleteFolder(path);
            }
            
            GetModelHelper helper = new GetModelHelper();
            ImageHelper image = new ImageHelper();
            foreach (FileModel f in files)
            {
                string filePath = helper.ReturnPath(f.Path);

                // The placeholder gives the finally block something to dispose. When a resolved
                // path does not exist, the file is skipped without error.
                Image newBitmap = new Bitmap(829,1169);
                try
                {
                    if (File.Exists(filePath))
                    {
                        newBitmap.Dispose();
                        // Image.FromFile keeps the file locked until the image is disposed, which
                        // the finally block does after AddWaterPic.
                        newBitmap = Image.FromFile(filePath, true);
                        image.AddWaterPic(newBitmap, type, f.FileName,isyz);
                    }
                }
                finally
                {
                    newBitmap.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            Log.Error("文件复制", ex.Message);
            // The bare throw rethrows the error after logging and keeps the original stack trace.
            throw;
        }
    }

    /// <summary>
    /// 对指定目录进行Zip压缩，压缩包会和压缩目录同层级
    /// </summary>
    /// <param name="DirectoryToZip">要进行zip压缩的目录</param>
    /// <param name="ZipedFileName">压缩文件生成路径</param>
    /// <param name="ZipedPath">压缩文件生成路径</param>
    /// <param name="IsEncrypt">是否加密压缩</param>
    public void ZipDirectory(string DirectoryToZip, string ZipedPath, string ZipedFileName = "", bool IsEncrypt = true)
    {
        if (!Directory.Exists(DirectoryToZip))
            throw new FileNotFoundException("指定的目录: " + DirectoryToZip + " 不存在!");

        if (!Directory.Exists(ZipedPath))
            Directory.CreateDirectory(ZipedPath);

        // For DirectoryToZip "C:\x\pics" and ZipedPath "C:\out" with no name, the result is
        // "C:\out\pics.zip". File.Create overwrites an existing file.
        var outPath = string.IsNullOrEmpty(ZipedFileName) ? ZipedPath + @"\" + new DirectoryInfo(DirectoryToZip).Name + ".zip" : ZipedPath + @"\" + ZipedFileName + ".zip";
        using (FileStream zipFileStream = File.Create(outPath))
        {
            using (var s = new ZipOutputStream(zipFileStream))
            {
                // A fixed password is applied unless IsEncrypt is false.
                if (IsEncrypt)
                    s.Password = "123";
                // An empty parentPath makes entry names relative to DirectoryToZip, so the folder
                // itself is not an entry.
                ZipStep(DirectoryToZip, s, "");
            }
        }
    }

    /// <summary>
    /// 递归压缩
    /// </summary>
    /// <param name="strDirectory">压缩文件夹路径</param>
    /// <param name="s"></param>
    /// <param name="parentPath">压缩目录的父级目录</param>
    private void ZipStep(string strDirectory, ZipOutputStream s, string parentPath)
    {
        if (strDirectory[strDirectory.Length - 1] != Path.DirectorySeparatorChar)
            strDirectory += Path.DirectorySeparatorChar;

        Crc32 crc = new Crc32();
        string[] filenames = Directory.GetFileSystemEntries(strDirectory);

        foreach (string file in filenames)
        {
            // A subfolder recurses with its name and a backslash appended, for example "a\b\". An
            // empty subfolder adds no entry.
            if (Directory.Exists(file))
            {
                string pPath = parentPath;
                pPath += file.Substring(file.LastIndexOf("\\") + 1);
                pPath += "\\";
                ZipStep(file, s, pPath);
            }

            else
            {
                using (FileStream fs = File.OpenRead(file))
                {
                    // The whole file is buffered so its CRC and size can be set before the entry
                    // is written.
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    string ePath = parentPath + file.Substring(file.LastIndexOf("\\") + 1);

                    ZipEntry entry = new ZipEntry(ePath);
                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;

                    fs.Close();

                    // One Crc32 is shared across the loop, so it must be reset for each file.
                    crc.Reset();
                    crc.Update(buffer);

                    entry.Crc = crc.Value;
                    // Size and Crc have to be set on the entry before PutNextEntry writes its
                    // header.
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }

            }

        }

    }
}

/// <summary>
/// 文件model
/// </summary>
public class FileModel
{
    /// <summary>
    /// 文件路径
    /// </summary>
    public string Path { get; set; }
    /// <summary>
    /// 文件名
    /// </summary>
    public string FileName { get; set; }
}
