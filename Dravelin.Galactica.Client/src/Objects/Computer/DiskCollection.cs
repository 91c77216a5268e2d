/*
 * Builds a list of the machine's logical drives from a WMI query on Win32_LogicalDisk, optionally
 * leaving out network drives, and serves them by position or by drive letter. Load must run before
 * any other member, since it is what attaches the list. Each drive keeps only its first name
 * character, its description and a shared flag.
 */
using System;
using System.Collections;
using System.Management;
using System.IO;

using Dravelin.Shared;
using Dravelin.Shared.Utils;

namespace Dravelin.Galactica.Client.Objects.Computer
{
	/// <summary>
	/// GetEnumerator returns an enumerator of its own for each enumeration, so each foreach yields
	/// every disk.
	/// </summary>
	internal class DiskCollection : CollectionBase, IEnumerable, IEnumerator
	{

		/// <summary>
		/// Returns null instead of throwing when the index is out of range.
		/// </summary>
		public LogicalDriveInfo this[int i]
		{
			get
			{
				if (i >= this.disks.Count || i < 0)
					return null;

				return (LogicalDriveInfo)this.disks[i];
			}
		}

		/// <summary>
		/// Compares case-insensitively, so 'c' finds drive C; a non-letter always gives null.
		/// </summary>
		public LogicalDriveInfo this[char drive]
		{
			get
			{
				if (char.IsLetter(drive))
					foreach (LogicalDriveInfo disk in this.disks)
					{
						if (char.ToLower(disk.Name) == char.ToLower(drive))
							return disk;
					}	

				return null;
			}
		}

		/// <summary>
		/// The inner list of CollectionBase, so Count sees the disks; stays null until Load runs,
		/// and the indexers and enumeration dereference it.
		/// </summary>
		private ArrayList disks;


		#region LogicalDriveInfo

		internal class LogicalDriveInfo
		{
			public char Name;
			public bool Shared;
			public string Description;

			
			internal LogicalDriveInfo(ManagementObject mo, bool shared)
			{
	    
	    
				// Any failure reading the WMI properties is swallowed, leaving Name as '\0' and
				// Description null, while Shared is still set in finally.
				try
				{
					
					string nameOfDrive = mo["Name"].ToString();
					if (nameOfDrive.Length > 0)
						this.Name = nameOfDrive[0];

					this.Description = mo["Description"].ToString();
				}
				catch (Exception)
				{
				}
				finally
				{
					this.Shared = shared;
				}
				
			}
		}
		#endregion LogicalDriveInfo


		/// <summary>
		/// Returns false if the query fails; drives added before the failure stay in the list.
		/// </summary>
		public bool Load(bool skipNetworkDrives)
		{
			if (this.disks == null)
				this.disks = this.InnerList;

			Environment.GetLogicalDrives();
			Directory.GetLogicalDrives();

			this.disks.Clear();

			this.Reset();

			try
			{
				// DriveType 4 is the WMI code for a network drive, so only the first query returns
				// mapped network shares.
				string selectAll = skipNetworkDrives ? "Select * from Win32_LogicalDisk where DriveType<>4" : "Select * from Win32_LogicalDisk";
				ObjectQuery[] queries = new ObjectQuery[1]{new SelectQuery(selectAll)};

				foreach(ObjectQuery query in queries)
				{
					using (ManagementObjectSearcher mos = new ManagementObjectSearcher(query))
					{
						using (ManagementObjectCollection moc = mos.Get())
						{
							foreach (ManagementObject mo in moc)
							{
								LogicalDriveInfo newInfo = new LogicalDriveInfo(mo, false);

								// Skips a second drive with the same letter; a drive whose Name is
								// '\0' always gets added, since the letter lookup rejects
								// non-letters.
								if (this[newInfo.Name] == null)
									this.disks.Add(newInfo);
							}
						}
					}
				}
			}
			catch
			{
				return false;
			}
			return true;
		}


		#region IEnumerable Members
		private int enumIndex = -1;
		public IEnumerator GetEnumerator()
		{
			return this.disks.GetEnumerator();
		}

		#endregion

		#region IEnumerator Members

		public void Reset()
		{
			this.enumIndex = -1;
		}

		public object Current
		{
			get
			{
				// Valid only after MoveNext has moved the index into range; otherwise it throws.
				if (this.disks.Count > this.enumIndex && this.enumIndex >= 0)
					return this.disks[this.enumIndex];
				else
					throw new InvException("", new InvalidOperationException());
						
			}
		}

		/// <summary>
		/// From the reset index of -1 with two disks, calls return true, true, then false.
		/// </summary>
		public bool MoveNext()
		{
			this.enumIndex++;

			if (this.enumIndex >= this.disks.Count)
				return false;
			
			return true;
		}

		#endregion
	}
}
