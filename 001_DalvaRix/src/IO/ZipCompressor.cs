/*
 * Packs a single file or a whole folder tree into a zip archive with SharpZipLib, and extracts an
 * archive into a folder. ZipFile writes one entry named after the source file. ZipDirectory opens
 * the output stream, fixes the level and an optional password, then hands the stream to ZipFolder.
 * ZipFolder recurses, writing a directory entry for each folder followed by its files and
 * subfolders. UnZip reads entries in order, rebuilds each entry's folder under the target folder,
 * skips entries whose full path falls outside it, and copies data in 2048-byte chunks. Each public
 * method opens the archive FileStream itself and disposes it in finally.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Security.Cryptography;

namespace DalvaRix.IO
{
    /// <summary>
    /// 文件压缩辅助类
    /// </summary>
    public class ZipCompressor
    {

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="sourceFilePath">需要压缩文件的路径</param>
        /// <param name="zipFilePath">压缩后的Zip文件存放路径</param>
        /// <param name="zipLevel">压缩比 0：无压缩，9：压缩比最高</param>
        /// <param name="bufferSize">读取流的缓存大小 如果为0，则一次性读取整个文件</param>
        public static void ZipFile(string sourceFilePath, string zipFilePath, int zipLevel, int bufferSize)
        {
            // Checking before File.Create means a missing source leaves no empty archive behind.
            if (!File.Exists(sourceFilePath))
            {
                throw new FileNotFoundException("Can not find the specified file to be compressed:" + sourceFilePath + ".");
            }
            FileStream zipFile = null;
            try
            {
                // File.Create replaces any existing file at zipFilePath.
                zipFile = File.Create(zipFilePath);
                using (ZipOutputStream zipStream = new ZipOutputStream(zipFile))
                {
                    // Only the part after the last directory separator becomes the entry name, so
                    // the entry has no folder part: "C:\\data\\a.txt" (or "/data/a.txt") gives
                    // "a.txt". With no separator, LastIndexOf gives -1, the start index is 0 and the
                    // whole path is used.
                    string fileName = sourceFilePath.Substring(sourceFilePath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                    ZipEntry zipEntry = new ZipEntry(fileName);
                    zipStream.PutNextEntry(zipEntry);
                    // zipLevel runs from 0 (no compression) to 9 (highest), as the parameter
                    // comment says.
                    zipStream.SetLevel(zipLevel);
                    using (FileStream fileStream = new FileStream(sourceFilePath, FileMode.Open, FileAccess.Read))
                    {
                        // With bufferSize 0 the buffer is as large as the whole source file, so
                        // memory use grows with the file; any other value streams the file in
                        // chunks of that size.
                        if (bufferSize == 0)
                        {
                           
                            byte[] buffer = new byte[fileStream.Length];
                            fileStream.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, buffer.Length);
                        }
                        else
                        {
                            byte[] buffer = new byte[bufferSize];
                            int size = 0;
                            do
                            {
                                // The loop ends when Read returns 0, and that last pass writes
                                // zero bytes.
                                size = fileStream.Read(buffer, 0, buffer.Length);
                                zipStream.Write(buffer, 0, size);
                            }
                            while (size > 0);
                        }
                    }
                }

            }
            finally
            {
                // The finally releases the archive file even when an exception is thrown before or
                // inside the using block.
                if (zipFile != null)
                {
                    zipFile.Dispose();
                }
            }
        }
        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="sourceFilePath">需要压缩文件的路径</param>
        /// <param name="zipFilePath">压缩后的Zip文件存放路径</param>
        public static void ZipFile(string sourceFilePath, string zipFilePath)
        {
            // Defaults are level 5 and bufferSize 0, so the whole file is read into a single
            // buffer.
            ZipFile(sourceFilePath, zipFilePath, 5, 0);
        }
        /// <summary>
        /// 压缩文件夹
        /// </summary>
        /// <param name="sourceFolderPath">需要打包文件夹路径</param>
        /// <param name="zipFilePath">压缩后的Zip存放路径</param>
        /// <param name="password">压缩密码</param>
        public static void ZipDirectory(string sourceFolderPath, string zipFilePath, string password)
        {
            if (!Directory.Exists(sourceFolderPath))
            {
                throw new DirectoryNotFoundException("Can not find the specified Directory to be compressed:" + sourceFolderPath + ".");
            }
            FileStream zipFile = null;
            try
            {
                zipFile = File.Create(zipFilePath);
                using (ZipOutputStream zipStream = new ZipOutputStream(zipFile))
                {
                    // The level is fixed at 6 for folders, and no parameter changes it.
                    zipStream.SetLevel(6); //指定压缩级别
                    // A null or empty password leaves the archive unencrypted.
                    if (!string.IsNullOrEmpty(password))
                    {
                        zipStream.Password = password;  //设置密码
                    }
                    // An empty parent name makes the source folder itself the top-level entry, so
                    // folder "C:\\docs" gives entries that start with "docs/".
                    ZipFolder(sourceFolderPath, zipStream, "");
                }
            }
            finally
            {
                if (zipFile != null)
                    zipFile.Dispose();
            }
        }
        /// <summary>
        /// 解压Zip文件
        /// </summary>
        /// <param name="zipFilePath">Zip文件路径</param>
        /// <param name="toFolderPath">自定义路径</param>
        /// <param name="password">文件密码</param>
        /// <param name="overWrite">是否覆盖已存在文件</param>
        public static void UnZip(string zipFilePath, string toFolderPath, string password, bool overWrite)
        {
            if (!File.Exists(zipFilePath))
            {
                throw new FileNotFoundException("Can not find the unzip file:" + zipFilePath + ".");
            }
            if (string.IsNullOrEmpty(toFolderPath))
            {
                // An empty target extracts into the process's current working directory.
                toFolderPath = Directory.GetCurrentDirectory(); //方法用于获取和设置当前工作目录（该目录是进程从中启动的目录，除非它被显式更改）
            }
            // The trailing directory separator is needed because entry paths are built by plain
            // concatenation, and because baseFolder must end in a separator for the prefix test:
            // "C:\\out2\\x" then does not start with "C:\\out\\".
            if (!toFolderPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                toFolderPath += Path.DirectorySeparatorChar;
            }
            string baseFolder = Path.GetFullPath(toFolderPath);
            FileStream zipFile = null;
            try
            {
                zipFile = File.OpenRead(zipFilePath);
                using (ZipInputStream zipStream = new ZipInputStream(zipFile))
                {
                    // The same password applies to every entry in the archive.
                    zipStream.Password = password; //设置密码
                    ZipEntry _entry;
                    while ((_entry = zipStream.GetNextEntry()) != null)
                    {
                        string rootDir = string.Empty;
                        string fullFileName = string.Empty;
                        fullFileName = _entry.Name;
                        if (!string.IsNullOrEmpty(fullFileName))
                        {
                            // For entry "docs/a.txt", rootDir becomes "docs" and a directory
                            // separator. For a top-level "a.txt", GetDirectoryName gives an empty
                            // string, so rootDir is just the separator.
                            rootDir = Path.GetDirectoryName(fullFileName) + Path.DirectorySeparatorChar; //获取父级目录名
                        }
                        // A directory entry such as "docs/" has an empty file name, so only its
                        // folder is created.
                        string fileName = Path.GetFileName(fullFileName); //获取文件名
                        // IsInsideFolder resolves both paths with GetFullPath, so ".." segments
                        // collapse before the prefix test. Entry "../x.txt" under "C:\\out\\"
                        // gives rootDir "..\\", which resolves to "C:\\"; that is not under
                        // "C:\\out\\", so the entry is skipped.
                        if (!IsInsideFolder(baseFolder, toFolderPath + rootDir) || !IsInsideFolder(baseFolder, toFolderPath + rootDir + fileName))
                        {
                            continue; //跳过解压目录以外的条目
                        }
                        // CreateDirectory does nothing when the folder already exists.
                        Directory.CreateDirectory(toFolderPath + rootDir); //创建父级目录
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // The condition reduces to this: write when the file is missing, or
                            // when overWrite is true.
                            if ((File.Exists(toFolderPath + rootDir + fileName) && overWrite != false) || !File.Exists(toFolderPath + rootDir + fileName))
                            {
                                //如果文件已存在且允许覆写或文件不存在时，进行文件创建
                                using (FileStream outputStream = File.Create(toFolderPath + rootDir + fileName))
                                {
                                    int size = 2048;
                                    byte[] data = new byte[2048];
                                    while (true)
                                    {
                                        // Read returns 0 at the end of the current entry. That
                                        // ends this loop only, and the outer loop moves on to the
                                        // next entry.
                                        size = zipStream.Read(data, 0, data.Length);
                                        if (size > 0)
                                        {
                                            outputStream.Write(data, 0, size);
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                        }

                    }
                    if (_entry != null)
                    {
                        _entry = null;
                    }
                }
            }
            finally
            {
                if (zipFile != null)
                    zipFile.Dispose();
            }
        }
        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            string fullPath = Path.GetFullPath(path);
            // The comparison ignores case, matching how Windows compares paths.
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 递归压缩文件夹方法
        /// </summary>
        private static void ZipFolder(string folderFullPath, ZipOutputStream zipStream, string parentFolderName)
        {
            // The folder name is the text after the last directory separator, so folderFullPath
            // must not end in a separator, or the name would be empty.
            string folderName = folderFullPath.Substring(folderFullPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // The trailing "/" makes this a directory entry. Names are joined with "/", the zip
            // format's separator on every platform, so a nested folder gets a name such as "docs/sub/".
            ZipEntry zipEntry = new ZipEntry(parentFolderName + folderName + "/");
            zipStream.PutNextEntry(zipEntry);
            zipStream.Flush();
            // GetFileSystemEntries returns files and subfolders together, and Directory.Exists
            // tells them apart.
            string[] filePath = Directory.GetFileSystemEntries(folderFullPath);
            foreach (string file in filePath)
            {
                if (Directory.Exists(file))
                {
                    // Each level passes parent plus its own name and "/", so the path builds up:
                    // "C:\\docs\\sub\\f.txt" becomes entry "docs/sub/f.txt".
                    ZipFolder(file, zipStream, parentFolderName + folderName + "/");
                }
                else
                {
                    using (FileStream fileStream = File.OpenRead(file))
                    {
                        zipEntry = new ZipEntry(parentFolderName + folderName + "/" + Path.GetFileName(file));
                        // The entry time is the moment of zipping, not the file's own modification
                        // time.
                        zipEntry.DateTime = DateTime.Now;
                        // Size is set from the open stream before PutNextEntry, so the entry
                        // header carries the length.
                        zipEntry.Size = fileStream.Length;
                        zipStream.PutNextEntry(zipEntry);
                        byte[] buffer = new byte[4096];
                        int size = 0;
                        do
                        {
                            size = fileStream.Read(buffer, 0, buffer.Length);
                            zipStream.Write(buffer, 0, size);
                        }
                        while (size > 0);
                    }
                }
            }
            if (zipEntry != null)
            {
                zipEntry = null;
            }

        }
    }
}
