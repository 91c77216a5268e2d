/*
 * Models a network host for migration work. The constructor reduces a UNC-style name or an IP to a
 * host, resolves its DNS full name and builds a NetResource that points at \\name, or \\ip when no
 * name was found. Addresses are resolved lazily and cached: IpAddress falls back to
 * PrimaryIpAddress, which takes the first entry of IpAddresses, which is looked up from the parsed
 * IP or the full name. Equality, hashing and therefore the LoginsCache key all rest on the primary
 * IP. The calculated properties walk every physical disk's logical disks to pick those flagged for
 * migration or holding an OS.
 */
using System;
using System.Net;
using System.Net.Sockets;

using Dravelin.Galactica.Client.Objects.Computer;
using OsVersion = Dravelin.Galactica.Server.Common.Computer.OsVersion;
using Dravelin.Galactica.Client.Objects.Security;
using Dravelin.Shared.Utils;
using System.Collections.Generic;

namespace Dravelin.Galactica.Client.Objects.Net
{
	[Serializable()]
	internal class Computer : NetObject, ICloneable
	{
		#region Fields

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

		/// <summary>
		/// Static and shared by every instance, so the local host is looked up once a non-null
		/// address has been found.
		/// </summary>
		private static IPAddress localIpAddress;

		#endregion

		#region Constructors

		public Computer()
		{
		}

		public Computer(string nameOrIpAddress)
		{
			// Remove slashes
			nameOrIpAddress = nameOrIpAddress.Trim('\\');

			// Get object name
			string[] parts = nameOrIpAddress.Split('\\');
			// For example @"\\SRV01\share" becomes "SRV01\share" after trimming and then "SRV01".
			// When the text is not an IP, TryParse leaves ipAddress null.
			nameOrIpAddress = parts[0];

			// Parse IP address
			IPAddress.TryParse(nameOrIpAddress, out ipAddress);

			// Full name

			try
			{
				Log.InfoFormat("Try to resolve host \"{0}\"", nameOrIpAddress);
				// The FullName setter also derives the short name. For an IP input, GetHostEntry
				// does a reverse lookup.
				FullName = Dns.GetHostEntry(nameOrIpAddress).HostName;
				Log.InfoFormat("Resolve result: \"{0}\"", FullName);
			}
			catch (SocketException e)
			{
				Log.ErrorFormat("Resolve error: {0}, status code: {1}", e.Message, e.SocketErrorCode);
				// A failed lookup is logged and rethrown, so no Computer is built for an
				// unresolvable host.
				throw e;
			}

			NetResource resource = new NetResource();
			resource.Scope = NetResourceEnums.ResourceScope.GlobalNet;
			resource.Type = NetResourceEnums.ResourceType.Any;
			resource.DisplayType = NetResourceEnums.ResourceDisplayType.Server;
			resource.Usage = NetResourceEnums.ResourceUsage.Connectable;
			resource.LocalName = null;
			// Reading IpAddress here can start a DNS address lookup when no short name was
			// derived.
			resource.RemoteName = string.Format(@"\\{0}", string.IsNullOrEmpty(name) ? IpAddress.ToString() : name);
			resource.Comment = string.Empty;
			resource.Provider = null;
			NetResource = resource;
		}

		#endregion

		#region Properties

		#region Public

		public string UniqueId
		{
			get { return uniqueId; }
			set { uniqueId = value; }
		}

		/// <summary>
		/// Host full name
		/// </summary>
		private string FullName
		{
			get
			{
				if (fullName == null)
				{
					// Falls back to Name, which may in turn come from RemoteName.
					fullName = Name;
				}
				return fullName;
			}

			set
			{
				fullName = value;

				// Parse name
				IPAddress dummy;
				// An IP-literal full name leaves name unset. Otherwise "srv01.corp.local" becomes
				// "SRV01", with the domain part cut and the text upper-cased.
				if (!IPAddress.TryParse(fullName, out dummy))
				{
					name = fullName;
					
					// Remove domain name from name
					int n = name.IndexOf('.');
					if (n != -1)
					{
						name = name.Substring(0, n);
					}

					name = name.ToUpper();
				}
			}
		}

		/// <summary>
		/// Host name
		/// </summary>
		public override string Name
		{
			get 
			{
				// If name is unknown, take it from the remote name
				if (name == null)
				{
					// For example a remote name of @"\\srv01" gives "SRV01".
					name = RemoteName.TrimStart('\\').ToUpper();
				}

				return name;
			}
		}

		public string RemoteName
		{
			get { return base.Name; }
		}

		public Domain Domain
		{
			get { return domain; }
			set { domain = value; }
		}

		public PhysicalDisksList PhysicalDisks
		{
			get { return physicalDisks; }
			set { physicalDisks = value; }
		}

		/// <summary>
		/// Get primary ip address
		/// </summary>
		public IPAddress PrimaryIpAddress
		{
			get
			{
				// Get first ip address from list of ip addresses
				if (primaryIpAddress == null)
				{
					// When the lookup failed, ipAddresses stays null, so each later access retries
					// DNS and this stays null until one succeeds.
					if (IpAddresses != null && IpAddresses.Length > 0)
					{
						primaryIpAddress = IpAddresses[0];
					}
				}

				return primaryIpAddress;
			}
		}

		/// <summary>
		/// Get selected ip adress
		/// </summary>
		public IPAddress IpAddress
		{
			get
			{
				if (ipAddress == null)
				{
					// An IP parsed in the constructor takes precedence; otherwise the first
					// resolved address is used.
					ipAddress = PrimaryIpAddress;
				}
				return ipAddress;
			}
		}

		private IPAddress[] IpAddresses
		{
			get
			{
				if (ipAddresses == null)
				{
					try
					{
						// Looks up by the literal IP when one is known, otherwise by the full
						// name. A SocketException is swallowed, so callers see null instead of an
						// exception.
						string name = (ipAddress != null) ? ipAddress.ToString() : FullName;
						ipAddresses = Dns.GetHostAddresses(name);
					}
					catch (SocketException)
					{
					}
				}
				
				return ipAddresses;
			}
		}

		public bool Available
		{
			// The first read triggers address resolution; the host counts as available only if at
			// least one address was found.
			get { return (PrimaryIpAddress != null); }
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

		public Login CachedLogin
		{
			// The cache is keyed by this instance, so lookups go through Equals and GetHashCode,
			// which means by primary IP.
			get { return LoginsCache.Current[this]; }
			set { LoginsCache.Current[this] = value; }
		}

		#endregion

		#region Private

		private static IPAddress LocalIpAddress
		{
			get
			{
				if (localIpAddress == null)
				{
					IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
					if (addresses != null && addresses.Length > 0)
					{
						localIpAddress = addresses[0];
					}
				}

				return localIpAddress;
			}
		}

		#endregion

		#region Calculated

		public bool Local
		{
			get
			{
				// Only the first address on each side is compared, so a host whose first resolved
				// address differs from the local first address counts as not local.
				return (PrimaryIpAddress != null && PrimaryIpAddress.Equals(LocalIpAddress));
			}
		}

		public LogicalDisksList DisksToMigration
		{
			get
			{
				// A new list is built on each read, but it holds the computer's own LogicalDisk
				// objects, so changes to them affect this computer.
				LogicalDisksList disksToMigration = new LogicalDisksList();

				// Disks
				foreach(PhysicalDisk physicalDisk in physicalDisks)
				{
					// A physical disk may have no logical disk list.
					if (physicalDisk.LogicalDisks == null)
						continue;
					foreach (LogicalDisk logicalDisk in physicalDisk.LogicalDisks)
					{
						if (logicalDisk.Migrate)
						{
							disksToMigration.Add(logicalDisk);
						}
					}
				}
			
				return disksToMigration;
			}
		}

		public LogicalDisksList DisksToOsMigration
		{
			get
			{
				LogicalDisksList disksToOsMigration = new LogicalDisksList();

				// Disks
				foreach(PhysicalDisk physicalDisk in physicalDisks)
				{
					if (physicalDisk.LogicalDisks == null)
						continue;
					foreach (LogicalDisk logicalDisk in physicalDisk.LogicalDisks)
					{
						// The disk must be flagged Migrate and also hold an OS.
						if (logicalDisk.ContainsOsToMigrate)
						{
							disksToOsMigration.Add(logicalDisk);
						}
					}
				}
			
				return disksToOsMigration;
			}
		}

		public bool HasNtfsDisksToMigration
		{
			get
			{
				foreach (LogicalDisk logicalDisk in DisksToMigration)
				{
					// ToUpper makes the match case-insensitive, so "ntfs" also counts.
					if (logicalDisk.FileSystem.ToUpper() == "NTFS")
					{
						return true;
					}
				}

				return false;
			}
		}

		public LogicalDisksList DisksWithOs
		{
			get 
			{
				LogicalDisksList disksWithOs = new LogicalDisksList();

				// Disks
				foreach(PhysicalDisk physicalDisk in physicalDisks)
				{
					if (physicalDisk.LogicalDisks == null)
						continue;
					foreach (LogicalDisk logicalDisk in physicalDisk.LogicalDisks)
					{
						if (logicalDisk.ContainsOs)
						{
							disksWithOs.Add(logicalDisk);
						}
					}
				}
			
				return disksWithOs;
			}
		}

		public List<OsVersion> OsVersionsToMigration
		{
			get
			{
				List<OsVersion> osVersions = new List<OsVersion>();
				foreach (LogicalDisk logicalDisk in DisksToOsMigration)
				{
					// DisksToOsMigration only yields disks that hold an OS, so OsInfo does not
					// throw here.
					osVersions.Add(logicalDisk.OsInfo.Version);
				}

				return osVersions;
			}
		}

		#endregion

		#endregion

		#region Overriden members

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			Computer computer = obj as Computer;

			// If any null then return false
			if (computer != null)
			{
				// If primary ip address are equals then hosts are equals too.
				if (PrimaryIpAddress != null && computer.PrimaryIpAddress != null)
				{
					// Two computers are equal only when both resolve a primary IP and those IPs
					// match. A computer with no resolvable address equals no other computer,
					// itself included.
					return PrimaryIpAddress.Equals(computer.PrimaryIpAddress);
				}
			}

			return false;
		}

		public override int GetHashCode()
		{
			// The hash follows the primary IP address used by Equals, so equal computers hash alike.
			return PrimaryIpAddress != null ? PrimaryIpAddress.GetHashCode() : base.GetHashCode ();
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			Computer objectToClone = (Computer)MemberwiseClone();

			// Clone physicalDisks
			if (physicalDisks != null)
			{
				// Only the disk list is cloned; domain, addresses and currentOs remain references
				// shared with the original.
				objectToClone.physicalDisks = (PhysicalDisksList)physicalDisks.Clone();
			}

			return objectToClone;
		}

		#endregion
	}
}
