/*
 * Sets up two WMI event watchers, one for creation and one for deletion of
 * Win32_USBControllerDevice instances, each polled at the given interval. Each arriving event goes
 * to the caller's handler on a thread WMI chooses, not the caller's. The watchers start at once
 * and are kept in the instance fields.
 */
using System;
using System.Management;

namespace JalteNor.Utilities
{
    /// <summary>
    /// USB插拔监控
    /// </summary>
    public class USBWatcherHelper
    {
        private ManagementEventWatcher insertWatcher = null;
        private ManagementEventWatcher removeWatcher = null;

        /// <summary>
        /// 添加USB插入、拔出事件监视
        /// </summary>
        /// <param name="usbInsertHandler">USB插入事件处理</param>
        /// <param name="usbRemoveHandler">USB拔出事件处理</param>
        /// <param name="withinInterval">检测间隔</param>
        public void AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            try
            {
                insertWatcher = Watch("__InstanceCreationEvent", usbInsertHandler, withinInterval);
                // If this second Watch throws, the insert watcher is already running and stays so;
                // only the exception is logged.
                removeWatcher = Watch("__InstanceDeletionEvent", usbRemoveHandler, withinInterval);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AddUSBEventWatcher：" + ex.Message, ex);
            }
        }

        private static ManagementEventWatcher Watch(string eventClass, EventArrivedEventHandler handler, TimeSpan withinInterval)
        {
            // The WITHIN interval makes WMI poll for changes rather than push them, so an
            // insertion may be reported up to one interval late.
            ManagementEventWatcher watcher = new ManagementEventWatcher(new WqlEventQuery(eventClass, withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'"));
            watcher.EventArrived += handler;
            watcher.Start();
            return watcher;
        }
    }
}
