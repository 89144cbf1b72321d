/*
 * Struct holding a domain, TopName, protocol and numeric Type; as a value type it is copied on
 * assignment, so editing a copy leaves the original unchanged.
 */
using System;

namespace JalteNor.Model
{
    public struct IpModel
    {
        public string Domain { get; set; }
        public int Type { get; set; }
        public string TopName { get; set; }
        public string Protocol { get; set; }
    }
}
