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
        /// <returns></returns>
        public bool AddUSBEventWatcher(EventArrivedEventHandler usbInsertHandler, EventArrivedEventHandler usbRemoveHandler, TimeSpan withinInterval)
        {
            try
            {
                if (usbInsertHandler != null)
                {
                    WqlEventQuery insertQuery = new WqlEventQuery("__InstanceCreationEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                    insertWatcher = new ManagementEventWatcher(insertQuery);
                    insertWatcher.EventArrived += usbInsertHandler;
                    insertWatcher.Start();
                }
                if (usbRemoveHandler != null)
                {
                    WqlEventQuery removeQuery = new WqlEventQuery("__InstanceDeletionEvent", withinInterval, "TargetInstance isa 'Win32_USBControllerDevice'");
                    removeWatcher = new ManagementEventWatcher(removeQuery);
                    removeWatcher.EventArrived += usbRemoveHandler;
                    removeWatcher.Start();
                }
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("AddUSBEventWatcher：" + ex.Message, ex);
                return false;
            }
        }
    }
}
