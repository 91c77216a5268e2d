// Stand-in for System.Management, the Windows Management Instrumentation (WMI) query library,
// which has no counterpart here (under mono its searcher throws). It holds the members the client
// calls and answers its two queries from this machine's facts: Win32_LogicalDisk gives the mounted
// file systems that are a root of paths ("/" here, "C:" on a system with drive letters) with Name,
// Description and DriveType; Win32_ComputerSystem gives this machine (Name: its host name up to the
// first dot, upper case) in the workgroup WORKGROUP, as the mpr stand-in lists it. A query is
// "select * from <class>" with at most one "where <property>=<value>" or "<>" condition.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// A WMI query text.
    /// </summary>
    public class ObjectQuery
    {
        public ObjectQuery(string query)
        {
            QueryString = query;
        }

        public string QueryString { get; }
    }

    /// <summary>
    /// A select query: a whole "select" text, or a class name that selects all its instances.
    /// </summary>
    public class SelectQuery : ObjectQuery
    {
        public SelectQuery(string queryOrClassName)
            : base(queryOrClassName.TrimStart().StartsWith("select", StringComparison.OrdinalIgnoreCase)
                ? queryOrClassName : "select * from " + queryOrClassName)
        {
        }
    }

    /// <summary>
    /// One instance of a WMI class; properties are read by name, ignoring case.
    /// </summary>
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = new Dictionary<string, object>(properties, StringComparer.OrdinalIgnoreCase);
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                if (!properties.TryGetValue(propertyName, out value))
                    throw new ArgumentException("Not found", "propertyName");
                return value;
            }
        }

        internal bool Matches(string property, string op, string value)
        {
            object own;
            if (!properties.TryGetValue(property, out own))
                throw new ArgumentException("Invalid query");
            bool equal = string.Equals(Convert.ToString(own), value.Trim('\'', '"'), StringComparison.OrdinalIgnoreCase);
            return op == "=" ? equal : !equal;
        }
    }

    /// <summary>
    /// The instances a query gave.
    /// </summary>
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

    /// <summary>
    /// Runs a select query on this machine's facts.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private static readonly Regex Select = new Regex(
            @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(\w+)\s*(<>|=)\s*(\S+))?\s*$", RegexOptions.IgnoreCase);

        private readonly ObjectQuery query;

        public ManagementObjectSearcher(ObjectQuery query)
        {
            this.query = query;
        }

        public ManagementObjectCollection Get()
        {
            Match match = Select.Match(query.QueryString);
            if (!match.Success)
                throw new ArgumentException("Invalid query");

            List<ManagementObject> found = new List<ManagementObject>();
            foreach (ManagementObject mo in Instances(match.Groups[1].Value))
            {
                if (!match.Groups[2].Success || mo.Matches(match.Groups[2].Value, match.Groups[3].Value, match.Groups[4].Value))
                    found.Add(mo);
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }

        private static IEnumerable<ManagementObject> Instances(string className)
        {
            if (string.Equals(className, "Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Only a file system mounted at a root of paths is a drive; the others are
                    // folders under one.
                    if (Path.GetPathRoot(drive.Name) != drive.Name)
                        continue;
                    string name = drive.Name.TrimEnd('\\');
                    yield return new ManagementObject(new Dictionary<string, object>
                    {
                        { "Name", name.Length > 0 ? name : drive.Name },
                        { "Description", Description(drive.DriveType) },
                        { "DriveType", (uint)drive.DriveType },
                    });
                }
                yield break;
            }
            if (string.Equals(className, "Win32_ComputerSystem", StringComparison.OrdinalIgnoreCase))
            {
                yield return new ManagementObject(new Dictionary<string, object>
                {
                    { "Name", Environment.MachineName.Split('.')[0].ToUpperInvariant() },
                    { "Workgroup", "WORKGROUP" },
                });
                yield break;
            }
            throw new ArgumentException("Invalid class");
        }

        private static string Description(DriveType type)
        {
            switch (type)
            {
                case DriveType.Removable: return "Removable Disk";
                case DriveType.Fixed: return "Local Fixed Disk";
                case DriveType.Network: return "Network Connection";
                case DriveType.CDRom: return "CD-ROM Disc";
                case DriveType.Ram: return "RAM Disk";
                default: return "Unknown";
            }
        }
    }
}
