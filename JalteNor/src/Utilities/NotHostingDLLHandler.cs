/*
 * Loads a native DLL from a path once at construction, keeps its module handle, and turns exported
 * functions looked up by name into managed delegates of a delegate type the caller supplies. The
 * caller casts the returned Delegate to that type before calling it, and a failed lookup returns
 * null after logging. Calls follow the order construct, Invoke as often as needed, then Dispose,
 * which frees the library at most once.
 */
using System;

namespace JalteNor.Utilities
{
    using System.ComponentModel;
    using System.Runtime.InteropServices;

    /// <summary>
    ///  非寄宿方式调用CA验证工具DLL
    /// </summary>
    public class NotHostingDLLHandler : IDisposable
    {
        #region Dll Import

        /// <summary>
        ///  加载Dll
        /// </summary>
        /// <param name="path">Dll路径</param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary")]
        static extern IntPtr LoadLibrary(string path);

        /// <summary>
        ///  获取函数地址
        /// </summary>
        /// <param name="lib">库地址</param>
        /// <param name="FunName">函数名称</param>
        /// <returns></returns>
        [DllImport("Kernel32.dll", EntryPoint = "GetProcAddress")]
        static extern IntPtr GetProcAddress(IntPtr lib, string FunName);

        /// <summary>
        ///  释放
        /// </summary>
        /// <param name="lib"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll")]
        public extern static bool FreeLibrary(IntPtr lib);

        #endregion

        #region Fields

        /// <summary>
        /// Module handle from LoadLibrary, shared by every Invoke call; it is zero if loading
        /// failed.
        /// </summary>
        private IntPtr libr;

        #endregion

        #region Ctor

        /// <summary>
        ///  构造函数
        /// </summary>
        /// <param name="path"></param>
        public NotHostingDLLHandler(string path)
        {
            libr = LoadLibrary(path);
            LogHelper.WriteLog("LoadLibrary");
        }

        /// <summary>
        ///  调用函数
        /// </summary>
        /// <param name="funName">函数名称</param>
        /// <param name="type">委托类型</param>
        /// <returns></returns>
        public Delegate Invoke(string funName, Type type)
        {
            Delegate func = null;

            try
            {
                // Resolves the export by its exact name in the loaded module and yields zero when
                // it is not found.
                IntPtr fun = GetProcAddress(libr, funName);
                // Wraps the address in a delegate of the given type, whose signature must match
                // the native function; a zero address throws and falls into the catch.
                func = Marshal.GetDelegateForFunctionPointer(fun, type);
            }
            catch (Exception)
            {
                LogHelper.WriteLog(new Win32Exception().Message);
            }

            // Null when the lookup or the wrapping failed.
            return func;
        }

        #endregion

        #region IDispose
        private Boolean IsDisposed = false;

        // Finalizer
        ~NotHostingDLLHandler()
        {
            Dispose(false);
        }

        // IDisposable
        public void Dispose()
        {
            Dispose(true);
            // Skips the finalizer, since cleanup has already run.
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            if (!this.IsDisposed)
            {
                if (disposing)
                {
                    // No Managed resource
                    FreeLibrary(libr);
                    LogHelper.WriteLog("FreeLibrary");
                }
            }
            // Set on every path, so repeated calls do nothing.
            IsDisposed = true;
        }

        #endregion
    }
}
