// Stand-in for WMI queries (System.Management.ManagementObjectSearcher): answers JalteNor's
// "SELECT * FROM Win32_PnPEntity WHERE <property> LIKE '<pattern>'" from the devices file
// (see DevicesFile.cs).
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Matches each device listed in the devices file, as a Win32_PnPEntity, against the query's
    /// LIKE pattern.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var result = new List<ManagementObject>();
            // Unlike WMI, this stub ignores the FROM class.
            Match m = Regex.Match(queryString, @"WHERE\s+(\w+)\s+LIKE\s+'([^']*)'", RegexOptions.IgnoreCase);
            Regex like = new Regex("^" + Regex.Escape(m.Groups[2].Value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
            foreach (string id in DevicesFile.ReadDeviceIds())
            {
                ManagementObject mo = ManagementBaseObject.PnPEntity(id);
                if (like.IsMatch(Convert.ToString(mo[m.Groups[1].Value])))
                    result.Add(mo);
            }
            return new ManagementObjectCollection(result);
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
