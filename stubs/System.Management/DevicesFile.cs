// Stand-in for Windows' list of plugged devices (what WMI reads from the Plug and Play manager):
// the devices file named by the environment variable JALTENOR_DEVICES, a JSON list such as
//   [ { "PNPDeviceID": "USB\\VID_A001&PID_0001\\RSA0001", "token": "rsa.p12", "pin": "123456", "serial": "RSA0001" } ]
// Editing the file plugs and unplugs devices; unset variable or missing file means nothing is plugged.
using System.Collections.Generic;
using System.IO;
using System.Web.Script.Serialization;

namespace System.Management
{
    internal static class DevicesFile
    {
        /// <summary>PNPDeviceID of every plugged device, in file order.</summary>
        internal static List<string> ReadDeviceIds()
        {
            var ids = new List<string>();
            string path = Environment.GetEnvironmentVariable("JALTENOR_DEVICES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return ids;
            var list = new JavaScriptSerializer().Deserialize<List<Dictionary<string, object>>>(File.ReadAllText(path));
            if (list == null)
                return ids;
            foreach (var device in list)
            {
                if (device.TryGetValue("PNPDeviceID", out object id) && id is string s && s.Length > 0)
                    ids.Add(s);
            }
            return ids;
        }
    }
}
