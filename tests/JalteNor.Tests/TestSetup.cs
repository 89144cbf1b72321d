using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// The tests share process-wide state: the devices file variable, /ggzy*.json and local ports.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalteNor.Tests
{
    [CollectionDefinition("UsbKey")]
    public class UsbKeyCollection : ICollectionFixture<CacheWarningCloser>
    {
    }

    /// <summary>
    /// Windows refuses to open a cache file for reading while CacheHelper.SetCache rewrites it, so GetCache
    /// logs the sharing violation and returns "". Mono opens it and reads it empty, and GetCache then shows
    /// its "无数据" box, which would wait for a click. The box is closed at once, and GetCache returns ""
    /// as on Windows.
    /// </summary>
    public class CacheWarningCloser : IDisposable
    {
        private readonly System.Threading.Timer timer = new System.Threading.Timer(_ => Close(), null, 100, 100);

        private static void Close()
        {
            try
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Text == "提示：GetCache").ToArray())
                    box.BeginInvoke(new Action(box.Close));
            }
            catch (InvalidOperationException)
            {
                // the list of open forms changed while it was read: the next tick reads it again
            }
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
