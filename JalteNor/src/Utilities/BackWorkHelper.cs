using System;
using System.ComponentModel;

namespace JalteNor.Utilities
{
    /// <summary>
    /// 后台任务
    /// </summary>
    public class BackWorkHelper
    {
        /// <summary>
        /// Runs work on a background thread, then completed, or error with the exception work
        /// threw. Started from the UI thread, both callbacks run on the UI thread.
        /// </summary>
        /// <param name="work">后台执行</param>
        /// <param name="completed">完成后执行</param>
        /// <param name="error">异常时执行</param>
        public static void Run(Action work, Action completed, Action<Exception> error)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                work();
            };
            worker.RunWorkerCompleted += (s, e) =>
            {
                if (e.Error != null)
                {
                    error(e.Error);
                }
                else
                {
                    completed();
                }
            };
            worker.RunWorkerAsync();
        }
    }
}
