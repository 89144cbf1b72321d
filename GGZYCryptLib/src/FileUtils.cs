/*
 * Streams each listed file into a new zip in list order. File.Create overwrites an existing
 * archive.
 */
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace GGZYCryptLib
{
    internal static class FileUtils
    {
        /// <summary>
        /// 把文件（按文件名）压缩成一个 zip
        /// </summary>
        public static bool CompressFiles(List<string> lisFiles, string sZipFilePath)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(sZipFilePath)))
            {
                // Level 6 on SharpZipLib's 0–9 scale.
                zip.SetLevel(6);
                foreach (string file in lisFiles)
                {
                    // Directories are dropped, so the entry carries only the file name and the
                    // file's last write time.
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(file)) { DateTime = File.GetLastWriteTime(file) });
                    using (FileStream fs = File.OpenRead(file))
                    {
                        fs.CopyTo(zip);
                    }
                    zip.CloseEntry();
                }
                // Finish writes the zip's central directory; without it the archive would be
                // unreadable.
                zip.Finish();
            }
            return true;
        }
    }
}
