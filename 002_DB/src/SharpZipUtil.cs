/*
 * Packs each file directly under streamingAssets/build into streamingAssets/data.zip, replacing
 * any existing archive, and unpacks an archive into a directory. ZipFiles logs exceptions instead
 * of throwing them. UnZipFile reports failure by returning false with a message in err, and it
 * skips any entry that would resolve outside the target directory.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;

public class SharpZipUtil
{
    public SharpZipUtil()
    { }

    public static void ZipFiles()
    {
        try
        {
            // GetFiles returns top-level files only, so subdirectories are not packed; entries use
            // bare file names.
            string[] files = System.IO.Directory.GetFiles(UnityEngine.Application.streamingAssetsPath + "/build");

            string zipPath = System.IO.Path.Combine(UnityEngine.Application.streamingAssetsPath, "data.zip");
            if (System.IO.File.Exists(zipPath))
                System.IO.File.Delete(zipPath);
            using (ZipOutputStream stream = new ZipOutputStream(System.IO.File.Create(zipPath)))
            {
                // Level 9 is the highest compression.
                stream.SetLevel(9);
                byte[] buffer = new byte[4096];
                foreach (var file in files)
                {
                    var entry = new ZipEntry(System.IO.Path.GetFileName(file));
                    entry.DateTime = DateTime.Now;
                    stream.PutNextEntry(entry);
                    using (System.IO.FileStream fs = System.IO.File.OpenRead(file))
                    {
                        int sourceBytes;
                        do
                        {
                            // The last Read returns 0; writing zero bytes changes nothing, and the
                            // loop then ends.
                            sourceBytes = fs.Read(buffer, 0, buffer.Length);
                            stream.Write(buffer, 0, sourceBytes);
                        } while (sourceBytes > 0);
                    }
                }
                // Finish writes the archive's central directory; without it the zip cannot be
                // read.
                stream.Finish();
                stream.Close();
            }
        }
        catch(System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
        }
    }

    public static bool UnZipFile(string zipFilePath, string unZipDir, out string err)
    {
        err = string.Empty;
        if (zipFilePath == string.Empty)
        {
            err = "压缩文件不能为空！";
            return false;
        }

        if (!System.IO.File.Exists(zipFilePath))
        {
            err = "压缩文件不存在！";
            return false;
        }

        try
        {
            // A null or empty unZipDir means the current directory.
            string baseDir = string.IsNullOrEmpty(unZipDir) ? System.IO.Directory.GetCurrentDirectory() : System.IO.Path.GetFullPath(unZipDir);
            // The trailing separator stops the prefix check below from also accepting a sibling
            // such as "out2" when the target is "out".
            if (!baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                baseDir += System.IO.Path.DirectorySeparatorChar;
            using (ZipInputStream s = new ZipInputStream(System.IO.File.OpenRead(zipFilePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string targetPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, theEntry.Name));
                    // An entry such as "../x" resolves outside baseDir and is skipped.
                    if (!targetPath.StartsWith(baseDir, StringComparison.Ordinal))
                        continue;
                    string directoryName = System.IO.Path.GetDirectoryName(theEntry.Name);
                    string fileName = System.IO.Path.GetFileName(theEntry.Name);
                    //创建目录
                    if (directoryName.Length > 0)
                    {
                        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(unZipDir, directoryName));
                    }
                    // Directory-only entries have an empty file name and produce no file.
                    if (fileName != String.Empty)
                    {
                        using (System.IO.FileStream streamWriter = System.IO.File.Create(System.IO.Path.Combine(unZipDir, theEntry.Name)))
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // Read returns only the current entry's bytes and returns 0 at the
                                // end of that entry.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                    streamWriter.Write(data, 0, size);
                                else
                                    break;
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            err = ex.Message;
            return false;
        }
        return true;
    }
}
