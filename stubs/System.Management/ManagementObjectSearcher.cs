// Stand-in for WMI queries (System.Management.ManagementObjectSearcher): answers
// "SELECT * FROM Win32_PnPEntity [WHERE <property> LIKE '<pattern>']" from the devices file
// (see DevicesFile.cs); any other class has no instances here.
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var result = new List<ManagementObject>();
            Match m = Regex.Match(queryString, @"^\s*SELECT\s+.+?\s+FROM\s+(\w+)(?:\s+WHERE\s+(\w+)\s+LIKE\s+'([^']*)')?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
                throw new ManagementException("Invalid query");
            if (!string.Equals(m.Groups[1].Value, "Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
                return new ManagementObjectCollection(result);
            Regex like = null;
            if (m.Groups[2].Success)
                like = new Regex("^" + Regex.Escape(m.Groups[3].Value).Replace("%", ".*").Replace("_", ".") + "$", RegexOptions.IgnoreCase);
            foreach (string id in DevicesFile.ReadDeviceIds())
            {
                ManagementObject mo = ManagementBaseObject.PnPEntity(id);
                if (like == null || like.IsMatch(Convert.ToString(mo[m.Groups[2].Value])))
                    result.Add(mo);
            }
            return new ManagementObjectCollection(result);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> items;

        internal ManagementObjectCollection(List<ManagementObject> items)
        {
            this.items = items;
        }

        public int Count => items.Count;

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
