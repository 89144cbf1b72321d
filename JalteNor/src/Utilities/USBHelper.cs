/*
 * Lists USB devices by vendor and product ID through WMI and matches them against a JSON list of
 * known key types. GetAllUsbDevices queries Win32_PnPEntity and wraps the IDs in a RetEntity whose
 * code is 200 on success and 500 on error. GetPluggedKeys reads the JSON file, calls
 * GetAllUsbDevices and keeps each known type whose IDs match a device; GetKeyEntity and GetKeyNum
 * both build on that list. WhoUSBControllerDevice separately decodes a WMI event about
 * Win32_USBControllerDevice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using JalteNor.Model;

namespace JalteNor.Utilities
{
    public class USBHelper
    {

        /// <summary>
        /// 获取所有 USB 设备。
        /// </summary>
        /// <returns>USB 设备的集合。</returns>
        public static RetEntity<IList<Model.InfoKeyModel>> GetAllUsbDevices()
        {
            var res = new RetEntity<IList<Model.InfoKeyModel>>();
            try
            {
                //取所有USB设备
                IList<Model.InfoKeyModel> lstResult = new List<Model.InfoKeyModel>();
                string sbSql = "SELECT * FROM Win32_PnPEntity where DeviceID LIKE 'USB%' ";

                using ManagementObjectSearcher mosDisks = new ManagementObjectSearcher(sbSql);
                using ManagementObjectCollection moc = mosDisks.Get();

                if (moc != null)
                {
                    foreach (ManagementObject mo in moc)
                    {
                        // A null PNPDeviceID throws here and turns the whole result into code 500.
                        string deviceId = mo["PNPDeviceID"].ToString().ToLower();
                        if (deviceId.IndexOf("usb") > -1 && deviceId.IndexOf("vid_") > -1 && deviceId.IndexOf("pid_") > -1)
                        {
                            var vidIndex = deviceId.IndexOf("vid_");
                            var pidIndex = deviceId.IndexOf("pid_");
                            // Takes the four characters after each marker: usb\vid_1a2b&pid_3c4d\5
                            // gives VID 1A2B and PID 3C4D. Fewer than four remaining characters
                            // make Substring throw.
                            string vid = deviceId.Substring(vidIndex + 4, 4);
                            string pid = deviceId.Substring(pidIndex + 4, 4);
                            InfoKeyModel info = new InfoKeyModel();

                            info.vid = vid.ToUpper();
                            info.pid = pid.ToUpper();
                            // Not de-duplicated: several entities sharing one ID pair each add an
                            // entry.
                            lstResult.Add(info);
                        }
                    }
                }

                if(lstResult.Count>0)
                {
                    res.code = "200";
                    res.data = lstResult;
                }
                else
                {
                    // With no devices, code is not set here and data stays unassigned; callers
                    // test code for 200.
                    res.msg = "未获取到USB设备";
                }
                
            }
            catch(Exception ex)
            {
                res.code = "500";
                res.msg=ex.Message;
                LogHelper.WriteLog(ex.Message, ex);
            }

            return res;
        }
       

        /// <summary>
        /// 从 jsonPath（支持的UKey类型列表）中找出与已插入USB设备 vid/pid 相同的UKey类型，没有则为 null
        /// </summary>
        public static InfoKeyModel GetKeyEntity(string jsonPath)
        {
            List<InfoKeyModel> keys = GetPluggedKeys(jsonPath);
            return keys.Count > 0 ? keys[0] : null;
        }

        /// <summary>
        /// 已插入的USB设备中属于 jsonPath 所列UKey类型的个数
        /// </summary>
        public static int GetKeyNum(string jsonPath)
        {
            return GetPluggedKeys(jsonPath).Count;
        }

        /// <summary>
        /// 已插入的USB设备中属于 jsonPath 所列UKey类型者（按设备顺序）的UKey类型
        /// </summary>
        private static List<InfoKeyModel> GetPluggedKeys(string jsonPath)
        {
            List<InfoKeyModel> result = new List<InfoKeyModel>();
            // A missing file gives an empty list; malformed JSON makes Deserialize throw to the
            // caller.
            if (!File.Exists(jsonPath))
                return result;
            List<InfoKeyModel> lisKey = new JavaScriptSerializer().Deserialize<List<InfoKeyModel>>(File.ReadAllText(jsonPath));
            var devices = GetAllUsbDevices();
            if (lisKey == null || devices.code != "200")
                return result;
            foreach (var device in devices.data)
            {
                // Case-insensitive match in which the first listed type wins; two devices of one
                // type add it twice, so GetKeyNum counts 2.
                var key = lisKey.Find(p => string.Equals(p.vid, device.vid, StringComparison.OrdinalIgnoreCase) && string.Equals(p.pid, device.pid, StringComparison.OrdinalIgnoreCase));
                if (key != null)
                    result.Add(key);
            }
            return result;
        }

        public static USBControllerDevice[] WhoUSBControllerDevice(EventArrivedEventArgs e)
        {
            ManagementBaseObject mbo = e.NewEvent["TargetInstance"] as ManagementBaseObject;
            if (mbo != null && mbo.ClassPath.ClassName == "Win32_USBControllerDevice")
            {
                // Quotes are removed and the text after the first equals sign is kept, so
                // Win32_USBController.DeviceID="X" yields X.
                String Antecedent = (mbo["Antecedent"] as string).Replace("\"", string.Empty).Split('=')[1];
                String Dependent = (mbo["Dependent"] as string).Replace("\"", string.Empty).Split('=')[1];
                return new USBControllerDevice[]
                    {
                        new USBControllerDevice() { Antecedent = Antecedent, Dependent = Dependent }
                    };
            }
            // Null for events about any other class or with no TargetInstance.
            return null;
        }
    }
}
