// Stand-in for WMI objects (System.Management.ManagementBaseObject / ManagementObject / ManagementPath):
// a class name and named properties, as the searcher and the event watcher hand them out.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementPath
    {
        internal ManagementPath(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementBaseObject(string className, Dictionary<string, object> properties)
        {
            ClassPath = new ManagementPath(className);
            this.properties = properties;
        }

        public ManagementPath ClassPath { get; }

        public object this[string propertyName] => properties[propertyName];

        /// <summary>A Win32_PnPEntity for a plugged device.</summary>
        internal static ManagementObject PnPEntity(string pnpDeviceId)
        {
            return new ManagementObject("Win32_PnPEntity", new Dictionary<string, object>
            {
                { "DeviceID", pnpDeviceId },
                { "PNPDeviceID", pnpDeviceId },
            });
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(string className, Dictionary<string, object> properties)
            : base(className, properties)
        {
        }
    }
}
