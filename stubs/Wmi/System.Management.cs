// Stand-in for WMI (System.Management), which is the Windows host's and throws under Mono.
// Compiled into the ClientSide library where the OS is not Windows. It holds only what
// IdentifierFinder.GetWMIValues calls, and answers the finders' queries from this machine:
// Win32_BIOS from /sys/class/dmi/id, Win32_Processor from /proc/cpuinfo, Win32_NetworkAdapter
// from /sys/class/net and Win32_DiskDrive from /sys/block. A source the machine lacks, or a
// class it does not know, gives no rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    internal class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Query = new Regex(@"^\s*SELECT\s+(?<names>.+?)\s+FROM\s+(?<class>\w+)", RegexOptions.IgnoreCase);
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>
        /// Only the SELECT list and the class name are parsed here, so a WHERE clause is ignored
        /// and a query that does not parse gives no rows; WMI applies the condition and rejects a
        /// query it cannot parse.
        /// </summary>
        public ManagementObjectCollection Get()
        {
            Match match = Query.Match(_query);
            string[] names = match.Groups["names"].Value.Split(',').Select(n => n.Trim()).ToArray();
            // Property names are matched to the row with exact case, and a property the row lacks
            // is left out of the object. WMI matches property names regardless of case and keeps a
            // selected property that has no value, with Value null.
            return new ManagementObjectCollection(Rows(match.Groups["class"].Value)
                .Select(row => new ManagementBaseObject(names.Where(row.ContainsKey)
                    .Select(n => new PropertyData(row[n])).ToList())).ToList());
        }

        public void Dispose()
        {
        }

        private static IEnumerable<Dictionary<string, string>> Rows(string wmiClass)
        {
            switch (wmiClass.ToUpperInvariant())
            {
                case "WIN32_BIOS":
                    return Row("Version", ReadFile("/sys/class/dmi/id/bios_version"));
                case "WIN32_PROCESSOR":
                    return Row("ProcessorId", ProcessorId());
                case "WIN32_NETWORKADAPTER":
                    return Folders("/sys/class/net").Select(f => ReadFile(Path.Combine(f, "address")))
                        .Where(a => a != null && a.Trim('0', ':').Length > 0)
                        .SelectMany(a => Row("MACAddress", a.ToUpperInvariant()));
                case "WIN32_DISKDRIVE":
                    return Folders("/sys/block")
                        .Select(f => ReadFile(Path.Combine(f, "serial")) ?? ReadFile(Path.Combine(f, "device/serial")))
                        .SelectMany(s => Row("SerialNumber", s));
                default:
                    return Row(null, null);
            }
        }

        /// <summary>
        /// The identifying lines of the first processor in /proc/cpuinfo, on x86 and on Arm.
        /// </summary>
        private static string ProcessorId()
        {
            string cpuInfo = ReadFile("/proc/cpuinfo");
            if (cpuInfo == null)
                return null;
            string[] keys = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
            string id = string.Join(" ", cpuInfo.Split('\n').TakeWhile(l => l.Trim().Length > 0)
                .Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2 && keys.Contains(p[0].Trim()))
                .Select(p => p[1].Trim()));
            return id.Length > 0 ? id : null;
        }

        private static IEnumerable<Dictionary<string, string>> Row(string name, string value)
        {
            if (value != null)
                yield return new Dictionary<string, string> { { name, value } };
        }

        private static IEnumerable<string> Folders(string path)
        {
            return Directory.Exists(path) ? Directory.GetDirectories(path).OrderBy(f => f) : Enumerable.Empty<string>();
        }

        private static string ReadFile(string path)
        {
            try
            {
                string value = File.ReadAllText(path).Trim();
                return value.Length > 0 ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    internal class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementBaseObject> _rows;

        public ManagementObjectCollection(List<ManagementBaseObject> rows)
        {
            _rows = rows;
        }

        public IEnumerator GetEnumerator()
        {
            return _rows.GetEnumerator();
        }
    }

    internal class ManagementBaseObject
    {
        public ManagementBaseObject(List<PropertyData> properties)
        {
            Properties = properties;
        }

        public IEnumerable<PropertyData> Properties { get; private set; }
    }

    internal class PropertyData
    {
        public PropertyData(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }
}
