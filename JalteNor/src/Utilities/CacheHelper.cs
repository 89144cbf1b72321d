/*
 * Stores text in files and arbitrary objects in the process-wide MemoryCache. SetCache and
 * GetCache form a file round trip: the writer rewrites hard-coded x86 Program Files paths for this
 * machine and overwrites the file, and the reader returns its lines joined without line breaks.
 * Errors in either method are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Caching;
using System.Windows.Forms;

namespace JalteNor.Utilities
{
    public static class CacheHelper
    {
        /// <summary>
        /// MemoryCache.Default is shared by the whole process, so keys added here are visible to
        /// any other code using the default cache.
        /// </summary>
        private static readonly MemoryCache cache = MemoryCache.Default;

        public static void SetCache(string path, string res)
        {
            try
            {
                string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
                // Every occurrence of the literal C:\Program Files (x86) in the content is
                // replaced by the folder this machine reports, so paths in the stored text point
                // at the local install location.
                res = res.Replace("C:\\Program Files (x86)", programFiles);
                string pa = Path.GetDirectoryName(path);
                if (!Directory.Exists(pa))
                { Directory.CreateDirectory(pa); }
                using (StreamWriter sw = new StreamWriter(path, false))
                {
                    sw.Write(res);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
        }

        public static string GetCache(string path)
        {
            string result = "";
            try
            {
                if (!File.Exists(path))
                {
                    return result;
                }
                using (StreamReader sr = new StreamReader(path))
                {
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // Lines are appended without separators, so a file holding "a" and "b" on
                        // two lines reads back as "ab".
                        result += line;
                    }
                }
                // A missing file returns "" with no dialog; only a file that exists but yields no
                // text shows the warning.
                if (string.IsNullOrEmpty(result))
                {
                    FormHelper.ShowWarning(path + "无数据", "GetCache");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(ex.Message, ex);
            }
            return result;
        }

        /// <summary>
        /// 缓存加入
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="expirationTime">过期时间</param>
        public static void AddToCache(string key, object value, DateTimeOffset expirationTime)
        {
            // The entry expires at the given absolute time. Set replaces any entry with the same
            // key, and GetFromCache returns null for a missing or expired key.
            cache.Set(key, value, expirationTime);
        }
        /// <summary>
        /// 读取缓存
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetFromCache(string key)
        {
            return cache.Get(key);
        }
        /// <summary>
        /// 清除缓存
        /// </summary>
        /// <param name="key"></param>
        public static void RemoveFromCache(string key)
        {
            cache.Remove(key);
        }
    }
}
