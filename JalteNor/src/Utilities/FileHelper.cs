/*
 * Checks files on disk against an expected MD5 hash and a minimum file version, using the
 * lowercase hex strings from ComputeMD5. CheckFileHash decides whether an already downloaded file
 * can be kept, deleting it when the hash differs or, with no hash given, when the file is empty.
 * CheckFile resolves a plug-in entry's path and reports whether the installed file is present, new
 * enough and matches its hash, without deleting anything.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Text.RegularExpressions;
using JalteNor.Model;

namespace JalteNor.Utilities
{
    public class FileHelper
    {

        public static string RemoveLetters(string input)
        {
            // Letters are stripped before ", " becomes ".", so version text like "6, 1, 7600,
            // 16385" turns into "6.1.7600.16385" for Version.TryParse.
            return Regex.Replace(input, "[A-Za-z]", "").Replace(", ", ".");
        }

        public static bool CheckFileHash(string path,string fileHash)
        {
            bool result = false;
            try
            {
                if (File.Exists(path))
                {
                    if (!string.IsNullOrEmpty(fileHash))
                    {
                        string md5 = FileHelper.ComputeMD5(path);
                        // ComputeMD5 returns lowercase hex, so the expected hash is lowered first
                        // and upper- or lower-case input both match.
                        if (md5 == fileHash.ToLower()) 
                        {
                            result = true;//判断MD5值相等，不需要重新下载
                        } 
                        else
                        {
                            //删除原文件，
                            File.Delete(path);
                        }
                    }
                    else
                    {
                        FileInfo fi =new FileInfo(path);
                        // With no hash to check, only a zero-length file is treated as a failed
                        // download and deleted.
                        if(fi.Length==0)
                        {
                            //删除原文件，
                            File.Delete(path);
                        }
                        else
                        {
                            result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a delete on a locked file, is logged and the result stays
                // false.
                Log4Helper.WriteError("CheckFileHash",ex.Message, ex);
            }
            return result;
        }

        public static bool CheckFile(PlugFileEntity fileInfoEntity)
        {
            try
            {
                // The {sys} token becomes the 32-bit system folder (SysWOW64 on 64-bit Windows),
                // and the file name is appended after a backslash.
                var filePath = fileInfoEntity.filePath.Replace("{sys}", Environment.GetFolderPath(Environment.SpecialFolder.SystemX86)) + "\\" + fileInfoEntity.fileName;
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                filePath = filePath.Replace("C:\\Program Files (x86)", programFiles);

                if (!File.Exists(filePath))
                {
                    return false;
                }
                if (!string.IsNullOrEmpty(fileInfoEntity.fileVersion))
                {
                    var fileInfo = FileVersionInfo.GetVersionInfo(filePath);
                    System.Version min = new Version();
                    System.Version max = new Version();
                    bool minSuccess = Version.TryParse(RemoveLetters(fileInfo.FileVersion), out min);
                    bool maxSuccess = Version.TryParse(RemoveLetters(fileInfoEntity.fileVersion),out max);
                    if(minSuccess&&maxSuccess)
                    {
                        if(min<max)
                        {
                            return false;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(fileInfoEntity.fileHash))
                {
                    ///description MD5
                    String fileMD5 = FileHelper.ComputeMD5(filePath);//计算一个文件的MD5值
                    if (fileMD5 != fileInfoEntity.fileHash.ToLower()) //与数据库里的md5值作比较
                    {
                        return false;
                    }
                }
                // Reaching here means the file exists and passed every check for which the entry
                // had a value.
                return true;
            }catch(Exception ex)
            {
                // Exceptions, such as a file that cannot be read for hashing, are logged and
                // reported as a failed check.
                Log4Helper.WriteError("CheckFile", ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// MD5计算
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static string ComputeMD5(string fileName)
        {
            // Returns "" for a missing file; otherwise 32 lowercase hex characters, two per hash
            // byte via the "x2" format.
            string hash = string.Empty;

            if (File.Exists(fileName))
            {
                using (FileStream fs = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    MD5 md5 = MD5.Create();
                    byte[] fileMD5 = md5.ComputeHash(fs);
                    md5.Clear();

                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < fileMD5.Length; i++)
                    {
                        sb.Append(fileMD5[i].ToString("x2"));
                    }
                    hash = sb.ToString();
                }
            }

            return hash;
        }

    }
}
