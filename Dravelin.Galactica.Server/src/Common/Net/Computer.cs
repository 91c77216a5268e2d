/*
 * Represents a network computer whose short name, DNS host name and addresses are resolved lazily
 * and cached in fields, together with the physical disk tree used to pick disks for migration. The
 * string constructor strips leading backslashes, resolves the host through DNS and derives an
 * upper-case short name from the resolved host name. It then builds the NetResource whose
 * RemoteName is \\NAME, or \\address when no name was derived. Address properties chain: IpAddress
 * falls back to PrimaryIpAddress, which takes the first entry of IpAddresses, which does the DNS
 * lookup once and caches it. Equals and GetHashCode rest on the primary address, so reading either
 * can trigger a DNS lookup.
 */
using System;
using System.Net;
using System.Net.Sockets;

using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common.Security;
using Dravelin.Galactica.Server.Common.Computer;

namespace Dravelin.Galactica.Server.Common.Net
{
    [Serializable]
	class Computer : NetObject, ICloneable
	{
		private string uniqueId;
		private string fullName;
		private string name;

		private Domain domain;
		private PhysicalDisksList physicalDisks;

        private IPAddress primaryIpAddress;
        
        private IPAddress ipAddress;

        private IPAddress[] ipAddresses;

        private OperatingSystem currentOs;

        private string systemDisk;

        #region Constructors

		public Computer()
		{
        }

        /// <summary>
        /// Throws SocketException after logging it when resolution fails, and no NetResource is
        /// built in that case. Example: \\srv01 becomes srv01, which resolves to srv01.corp.local,
        /// and the FullName setter then makes Name SRV01.
        /// </summary>
        public Computer(string nameOrIpAddress)
        {
            nameOrIpAddress = nameOrIpAddress.TrimStart('\\');
            // Sets ipAddress only when the input is an IP literal. Otherwise the out parameter
            // leaves it null, so IpAddresses later looks up by host name.
            IPAddress.TryParse(nameOrIpAddress, out ipAddress);
            try
            {
                Log.InfoFormat("Try to resolve host \"{0}\"", nameOrIpAddress);
                FullName = Dns.Resolve(nameOrIpAddress).HostName;
                Log.InfoFormat("Resolve result: \"{0}\"", FullName);
            }
            catch (SocketException e)
            {
                Log.ErrorFormat("Resolve error: {0}, status code: {1}", e.Message, e.SocketErrorCode);
                throw e;
            }
            
            NetResource resource = new NetResource();
            resource.Scope = NetResourceEnums.ResourceScope.GlobalNet;
            resource.Type = NetResourceEnums.ResourceType.Any;
            resource.DisplayType = NetResourceEnums.ResourceDisplayType.Server;
            resource.Usage = NetResourceEnums.ResourceUsage.Connectable;
            resource.LocalName = null;
            // name is set by the FullName setter only when the resolved host name is not an IP
            // literal, hence the fallback to the address form.
            resource.RemoteName = string.Format(@"\\{0}", (string.IsNullOrEmpty(name)) ? IpAddress.ToString() : name);
            resource.Comment = string.Empty;
            resource.Provider = null;
            this.NetResource = resource;
        }

        #endregion
        #region Properties

        public string UniqueId
        {
        	get
        	{
        		return uniqueId;
        	}
        	set
        	{
        		uniqueId = value;
        	}
        }

        /// <summary>
        /// The getter falls back to Name when no host name was set, such as for instances made with
        /// the default constructor.
        /// </summary>
        private string FullName
        {
            get
            {
                if (fullName == null)
                {
                    fullName = Name;
                }
                return fullName;
            }
            set
            {
                fullName = value;

                IPAddress tmpAddr;
                // An IP-literal host name leaves name untouched. Otherwise name becomes the first
                // label upper-cased, e.g. srv01.corp.local gives SRV01, and srv01 also gives
                // SRV01.
                if (!IPAddress.TryParse(fullName, out tmpAddr))
                {
                    name = fullName;
                    int firstDotIndex = name.IndexOf('.');
                    if (firstDotIndex != -1)
                    {
                        name = name.Substring(0, firstDotIndex);
                    }
                    name = name.ToUpper();
                }                
            }
        }

		public override string Name
		{
			get
			{
                // Without a resolved name, derives one from the NetResource's RemoteName, e.g.
                // \\srv01 gives SRV01; this needs NetResource to be set.
                if (name == null)
                {
                    name = RemoteName.TrimStart('\\').ToUpper();
                }
				return name;
			}
		}

        public string RemoteName
        {
            get
            {
                return base.Name;
            }
        }

		public Domain Domain
		{
			get
			{
				return domain;
			}
			set
			{
				domain = value;
			}
		}

		public PhysicalDisksList PhysicalDisks
		{
			get
			{
				return physicalDisks;
			}
			set
			{
				physicalDisks = value;
			}
		}

        /// <summary>
        /// Cached after the first non-empty lookup. While IpAddresses is null or empty it returns
        /// null and retries on the next read.
        /// </summary>
        public IPAddress PrimaryIpAddress
        {
            get
            {
                if (primaryIpAddress == null && IpAddresses != null && IpAddresses.Length > 0)
                {
                    primaryIpAddress = IpAddresses[0];
                }
                return primaryIpAddress;
            }
        }

        public IPAddress IpAddress
        {
            get
            {
                // Keeps the IP literal given to the constructor if there was one, otherwise the
                // primary address.
                if (ipAddress == null)
                {
                    ipAddress = PrimaryIpAddress;
                }
                return ipAddress;
            }
        }

        private IPAddress[] IpAddresses
        {
            get
            {
                // The lookup uses the parsed IP literal when known, else FullName. A failed lookup
                // is logged and leaves the field null, so every later read tries DNS again.
                if (ipAddresses == null)
                {
                    try
                    {
                        ipAddresses = Dns.GetHostAddresses(ipAddress != null ? ipAddress.ToString() : this.FullName);
                    }
                    catch (SocketException e)
                    {
                        Log.Error("Failed to GetHostAddresses : ", e);
                    }
                }
                return ipAddresses;
            }
        }
        
        /// <summary>
        /// Reading this performs the DNS lookup if none has run yet. It is false when the lookup
        /// failed or returned no addresses.
        /// </summary>
        public bool Available
        {
            get 
            { 
                return PrimaryIpAddress != null; 
            }
        }

        public OperatingSystem CurrentOs
        {
            get { return currentOs; }
            set { currentOs = value; }
        }


        public string SystemDisk
        {
            get { return systemDisk; }
            set { systemDisk = value; }
        }

        /// <summary>
        /// Not held in a field: reads and writes go through the LoginsCache.Current indexer with
        /// this computer as the key.
        /// </summary>
        public Login CachedLogin
        {
            get
            {
                return LoginsCache.Current[this];
            }
            set
            {
                LoginsCache.Current[this] = value;
            }
        }

        /// <summary>
        /// Static cache of this host's own addresses, shared by every Computer and filled on first
        /// use by Local.
        /// </summary>
        private static IPAddress[] localIpAddresses;
        private static IPAddress[] LocalIpAddresses
        {
            get
            {
                if (localIpAddresses == null)
                {
                    localIpAddresses = Dns.GetHostAddresses(Dns.GetHostName());
                    if (localIpAddresses == null)
                    {
                        Log.ErrorFormat("Failed to get IpAddresses for host {0}", Dns.GetHostName());
                    }
                }
                return localIpAddresses;
            }
        }

        public bool Local
        {
            get
            {
                // True when any address of this computer is one of the local host's addresses. If
                // either address list is unavailable, it logs and returns false.
                if (IpAddresses != null && LocalIpAddresses != null)
                {
                    System.Collections.Generic.List<IPAddress> addrs = new System.Collections.Generic.List<IPAddress>(IpAddresses);
                    foreach (IPAddress localAddr in LocalIpAddresses)
                    {
                        if (addrs.Contains(localAddr))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    Log.Error("Failed to determine local network addresses");
                }
                return false;
            }
        }

        /// <summary>
        /// Each read builds a new list of the logical disks flagged Migrate, walking the physical
        /// disks in list order. PhysicalDisks must be set, and physical disks with no logical disk
        /// list are skipped.
        /// </summary>
        public LogicalDisksList DisksToMigration
        {
            get
            {
                LogicalDisksList disksToMigrate = new LogicalDisksList();

                foreach (PhysicalDisk physicalDisk in physicalDisks)
                {
                    if (physicalDisk.LogicalDisks == null)
                        continue;
                    foreach (LogicalDisk disk in physicalDisk.LogicalDisks)
                    {
                        if (disk.Migrate)
                        {
                            disksToMigrate.Add(disk);
                        }
                    }
                }

                return disksToMigrate;
            }
        }

        /// <summary>
        /// Same walk as DisksToMigration, but selects disks whose ContainsOsToMigrate is set.
        /// </summary>
        public LogicalDisksList DisksToOsMigration
        {
            get
            {
                LogicalDisksList disksToMigrate = new LogicalDisksList();

                foreach (PhysicalDisk physicalDisk in physicalDisks)
                {
                    if (physicalDisk.LogicalDisks == null)
                        continue;
                    foreach (LogicalDisk disk in physicalDisk.LogicalDisks)
                    {
                        if (disk.ContainsOsToMigrate)
                        {
                            disksToMigrate.Add(disk);
                        }
                    }
                }

                return disksToMigrate;
            }
        }

        public bool HasNtfsDisksToMigration
        {
            get
            {
                // File system names are upper-cased first, so ntfs and NTFS both match.
                foreach (LogicalDisk disk in DisksToMigration)
                {
                    if (disk.FileSystem.ToUpper() == "NTFS")
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same walk again, selecting every disk with ContainsOs, whether or not it is marked for
        /// migration.
        /// </summary>
        public LogicalDisksList DisksWithOs
        {
            get
            {
                LogicalDisksList disksWithSystem = new LogicalDisksList();

                foreach (PhysicalDisk physicalDisk in physicalDisks)
                {
                    if (physicalDisk.LogicalDisks == null)
                        continue;
                    foreach (LogicalDisk disk in physicalDisk.LogicalDisks)
                    {
                        if (disk.ContainsOs)
                        {
                            disksWithSystem.Add(disk);
                        }
                    }
                }
                return disksWithSystem;
            }
        }

        /// <summary>
        /// One entry per disk in DisksToOsMigration, in that order; duplicates are kept when
        /// several disks hold the same version.
        /// </summary>
        public System.Collections.Generic.List<OsVersion> OsVersionsToMigration
        {
            get
            {
                System.Collections.Generic.List<OsVersion> versions = new System.Collections.Generic.List<OsVersion>();

                foreach(LogicalDisk disk in DisksToOsMigration)
                {
                    versions.Add(disk.OsInfo.Version);
                }

                return versions;
            }
        }
      
        #endregion
        #region Overrides
        /// <summary>
        /// Two computers are equal only when both have a primary address and those addresses are
        /// equal. If either lookup yields nothing, the result is false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            Computer c = obj as Computer;

            return c != null &&
                    (this.PrimaryIpAddress != null && c.PrimaryIpAddress != null &&
                     PrimaryIpAddress.Equals(c.PrimaryIpAddress));
        }

        public override int GetHashCode()
        {
            // Hashes the primary IP address that Equals compares, so equal computers hash alike.
            return PrimaryIpAddress != null ? PrimaryIpAddress.GetHashCode() : base.GetHashCode();
        }
        #endregion
        #region ICloneable Members

        /// <summary>
        /// Shallow copy except for the physical disk tree, which is deep-cloned; all other fields
        /// are copied as they are.
        /// </summary>
        public object Clone()
        {
            Computer clone = (Computer)this.MemberwiseClone();
            if (this.physicalDisks != null)
            {
                clone.physicalDisks = (PhysicalDisksList)this.physicalDisks.Clone();
            }
            return clone;
        }

        #endregion
    }
}
