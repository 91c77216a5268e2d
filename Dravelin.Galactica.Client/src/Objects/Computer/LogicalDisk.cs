/*
 * Describes one partition: its volume label, file system, size and free space, a target size, an
 * ARC path, an index, the GUID it is mounted under, a migrate flag and optional operating-system
 * details. Whether osInfo is null decides if the partition holds an OS, so ContainsOs, OsInfo and
 * ContainsOsToMigrate all read that one field. Disks sort by Index alone, and Clone gives the copy
 * its own OS details.
 */
using System;
using OsInfo = Dravelin.Galactica.Server.Common.Computer.OsInfo;

namespace Dravelin.Galactica.Client.Objects.Computer
{
	[Serializable()]
	internal class LogicalDisk : ComputerObject, IComparable, ICloneable
	{
		#region Fields

		string  volumeName;
		/// <summary>
		/// Starts as true, so a new disk counts as formatted until a caller sets otherwise.
		/// </summary>
		bool	formatted = true;
		string  fileSystem;
		long    size;
		long    freeSpace;
		long	resize;
		string  arcPath;
		int		index;
		string	mountedDeviceInfo;
		Guid	mountedGuid = Guid.Empty;
		bool	migrate;
		
		/// <summary>
		/// Non-null exactly when the partition holds an OS; the ContainsOs setter creates or drops
		/// it.
		/// </summary>
		OsInfo	osInfo;

		#endregion

		#region Properties

		public string VolumeName
		{
			get { return volumeName; }
			set { volumeName = value; }
		}

		public bool Formatted
		{
			get { return formatted; }
			set { formatted = value; }
		}

		public string FileSystem
		{
			get { return fileSystem; }
			set { fileSystem = value; }
		}

		public long Size
		{
			get { return size; }
			set { size = value; }
		}

		public long FreeSpace
		{
			get { return freeSpace; }
			set { freeSpace = value; }
		}

		public long Resize
		{
			get { return resize; }
			set { resize = value; }
		}

		public string ArcPath
		{
			get { return arcPath; }
			set { arcPath = value; }
		}

		public int Index
		{
			get { return index; }
			set { index = value; }
		}

		public string MountedDeviceInfo
		{
			get { return mountedDeviceInfo; }
			set { mountedDeviceInfo = value; }
		}

		public bool Migrate
		{
			get { return migrate; }
			set { migrate = value; }			
		}

		public bool ContainsOs
		{
			get { return (osInfo != null); }
			// Changes state only on a transition. Setting true when an OsInfo exists keeps its
			// data, setting true when none exists creates a fresh default OsInfo, and setting
			// false discards the existing details.
			set
			{
				if (value && !ContainsOs)
				{
					osInfo = new OsInfo();
					return;
				}

				if (!value && ContainsOs)
				{
					osInfo = null;
					return;
				}
			}
		}

		public OsInfo OsInfo
		{
			get
			{
				if (!ContainsOs)
				{
					// Callers must check ContainsOs first, because a partition without an OS
					// throws here rather than returning null.
					throw new InvalidOperationException("Parition does't contain operating system.");
				}

				return osInfo;
			}
		}

		public bool ContainsOsToMigrate
		{
			get { return migrate && ContainsOs; }
		}

		public Guid MountedGuid
		{
			get { return mountedGuid; }
			set { mountedGuid = value; }
		}

		public string MountedPath
		{
			// The doubled braces write literal braces, so the GUID in its default hyphenated form
			// ends up as \\.\Volume{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
			get { return string.Format(@"\\.\Volume{{{0}}}", mountedGuid); }
		}

		#endregion

		#region IComparable Members

		public int CompareTo(object obj)
		{
			if (obj == null)
			{
				throw new ArgumentException(string.Format("Couldn't compare {0} object with null.", GetType()));
			}

			LogicalDisk logicalDisk = obj as LogicalDisk;
			if (logicalDisk != null)
			{
				// Only Index is compared, so two disks with equal indexes sort as equal whatever
				// their other fields hold.
				return Index.CompareTo(logicalDisk.Index);
			}

			throw new ArgumentException(string.Format("Couldn't compare {0} and {1} objects.", GetType(), obj.GetType()));
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// MemberwiseClone would leave both objects pointing at one OsInfo, so the OS details
			// are cloned to keep edits on the copy from reaching the original.
			LogicalDisk objectToClone = (LogicalDisk)MemberwiseClone();
			if (osInfo != null)
			{
				objectToClone.osInfo = (OsInfo)osInfo.Clone();
			}

			return objectToClone;
		}

		#endregion
	}
}
