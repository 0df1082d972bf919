/*
 * Gathers files into the application's CopyFile folder, then packs that folder into one archive
 * under ZipFolder with System.IO.Packaging. CopyFile must run first, because PackageFolder always
 * zips CopyFile whatever folderName it is given. Both steps empty their target folder through
 * DeleteFolder before writing, so only the latest batch and the latest archive stay on disk. Copy
 * errors are logged and swallowed, while zip errors are rethrown with the folder name.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO.Packaging;
using System.IO;
using System.Collections.Generic;

public class ZipHelper
{
    public ZipHelper()
    { }

    public bool PackageFolder(string folderName, string compressedFileName, bool overrideExisting)
    {
        folderName = System.Web.HttpRuntime.AppDomainAppPath + "CopyFile\\";
        string folder = System.Web.HttpRuntime.AppDomainAppPath + "ZipFolder\\";

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        else
        {
            // Any earlier archive is removed here, before the new one is written.
            DeleteFolder(folder);
        }
       
         // The archive name is joined onto ZipFolder, so "out.zip" becomes ...\ZipFolder\out.zip.
         compressedFileName = Path.Combine(folder, compressedFileName);
        

        // The trailing backslash is dropped so that the relative-path step below leaves names that
        // start with "/".
        if (folderName.EndsWith("\\"))
        {
            folderName = folderName.Remove(folderName.Length - 1);
        }

        bool completed = false;

        if (!Directory.Exists(folderName))
        {
            // Returns false when the CopyFile folder does not exist, for example when CopyFile
            // never ran.
            return completed;//Directory of files does not exist
        }

        if ((!overrideExisting) && File.Exists(compressedFileName))
        {
            return completed;//Zip with same file name already exists
        }

        // FileMode.Create starts a fresh package, and each file in CopyFile and its subfolders
        // becomes one part. For ...\CopyFile\a.pdf, removing the folder path from the directory
        // text leaves an empty string, so the part name is /a.pdf.
        try
        {
            //Open package
            using (Package package = Package.Open(compressedFileName,
                                    FileMode.Create))
            {
                //Enumerate files
                foreach (string fileName in Directory.EnumerateFiles(folderName, "*",
                                            SearchOption.AllDirectories))
                {
                    // We do not need the full path,
                    // so we can easily get the relative path
                    string file = Path.GetDirectoryName(fileName).
                        Replace(folderName, string.Empty) + "/" +
                        Path.GetFileName(fileName);
                    //The only challenge here was how to define Uri
                    //as we can not create a relative Uri with a file name
                    //Hence, used the one with UriKind.Relative.
                    Uri uri = PackUriHelper.CreatePartUri(new
                                    Uri(file, UriKind.Relative));

                    // Each part gets an empty content type and maximum compression.
                    PackagePart packagePart = package.CreatePart(uri, "",
                                       CompressionOption.Maximum);
                    //We get file/part path and bytes needed to copy.
                    using (FileStream fileStream = new FileStream(fileName,
                                 FileMode.Open, FileAccess.Read))
                    {
                        //Copy the source file into the part,
                        fileStream.CopyTo(packagePart.GetStream());
                    }
                }
            }
            // Set only after the package has been disposed, so true means the archive was closed
            // without error.
            completed = true;

        }
        catch (Exception e)
        {
            // Wrapped so that the caller sees which folder failed, with the original error kept as
            // the inner exception.
            throw new Exception("Error zipping folder " + folderName, e);
        }


        return completed;
    }

    private static void CopyStream(FileStream inputStream, Stream outputStream)
    {
        long startLength = inputStream.Length;
        byte[] bytes = new byte[startLength];
        int bytesRead = 0;
        long bytesWritten = 0;

        while ((bytesRead = inputStream.Read(bytes, 0, bytes.Length)) != 0)
        {
            outputStream.Write(bytes, 0, bytesRead);
            bytesWritten += startLength;
        }

    }


    /// <summary>
    /// Empties dir recursively but keeps dir itself. The read-only attribute is cleared first,
    /// because File.Delete refuses read-only files. A non-empty subfolder is emptied by recursion
    /// before the non-recursive Directory.Delete, which needs an empty folder.
    /// </summary>
    public void DeleteFolder(string dir)
    {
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
                if (d1.GetFileSystemInfos().Length != 0)
                {
                    DeleteFolder(d1.FullName);////递归删除子文件夹
                }
                Directory.Delete(d);
            }
        }
    }


    /// <summary>
    /// Rebuilds the CopyFile folder from the list. Each FileModel path is resolved through
    /// GetModelHelper.ReturnPath and copied under its FileName.
    /// </summary>
    public void CopyFile(List<FileModel> files)
    {
        try
        {
            GetModelHelper helper = new GetModelHelper();

            string file = System.Web.HttpRuntime.AppDomainAppPath + "CopyFile\\";
            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }
            else
            {
                DeleteFolder(file);
            }
            foreach (var item in files)
            {
                // Two items with the same FileName go to one target, so the later copy overwrites
                // the earlier one.
                string target = Path.Combine(file + item.FileName);
                string path = helper.ReturnPath(item.Path);
                // Sources that do not exist are skipped without a log entry.
                if (File.Exists(path))
                {
                    File.Copy(path, target, true);

                }
            }
        }
        catch (Exception ex)
        {
            // An exception ends the loop and is only logged, so any files already copied stay in
            // place.
            Log.Error("文件复制", ex.Message);
        }
    }

}
