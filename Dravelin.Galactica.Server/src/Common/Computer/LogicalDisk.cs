using System;

namespace Dravelin.Galactica.Server.Common.Computer
{
    /// <summary>
    /// Manages information about logical disk.
    /// </summary>
    [Serializable]
    class LogicalDisk: ComputerObject, IComparable, ICloneable
    {
        /// <summary>
        /// Volume name.
        /// </summary>
        private string volumeName;

        /// <summary>
        /// True if volume is formatted.
        /// </summary>
        private bool formatted = true;

        /// <summary>
        /// File system.
        /// </summary>
        private string fileSystem;

        /// <summary>
        /// Disk size in bytes.
        /// </summary>
        private long size;

        /// <summary>
        /// Free space in bytes.
        /// </summary>
        private long freeSpace;

        /// <summary>
        /// Resize value in megabytes.
        /// </summary>
        private long resize;

        /// <summary>
        /// Physical disk mount path.
        /// </summary>
        private string arcPath;

        /// <summary>
        /// Disk unique index.
        /// </summary>
        private int index;

        /// <summary>
        /// Information about mounted disk.
        /// </summary>
        private string mountedDeviceInfo;

        /// <summary>
        /// Mounted volume path.
        /// </summary>
        private Guid mountedGuid = Guid.Empty;

        /// <summary>
        /// Set when the volume is split into other volumes; see the Migrate property.
        /// </summary>
        private bool migrate;

        /// <summary>
        /// Information about operating system residing on the disk.
        /// </summary>
        private OsInfo osInfo;


        /// <summary>
        /// Volume name.
        /// </summary>
        public string VolumeName
        {
            set { volumeName = value; }
            get { return volumeName; }
        }

        /// <summary>
        /// True if volume is formatted.
        /// </summary>
        public bool Formatted
        {
            set { formatted = value; }
            get { return formatted; }
        }

        /// <summary>
        /// File system.
        /// </summary>
        public string FileSystem
        {
            set { fileSystem = value; }
            get { return fileSystem; }
        }

        /// <summary>
        /// Disk size.
        /// </summary>
        public long Size
        {
            set { size = value; }
            get { return size; }
        }

        /// <summary>
        /// Disk free space.
        /// </summary>
        public long FreeSpace
        {
            set { freeSpace = value; }
            get { return freeSpace; }
        }

        /// <summary>
        /// Resize value in megabytes.
        /// </summary>
        public long Resize
        {
            set { resize = value; }
            get { return resize; }
        }

        /// <summary>
        /// Physical disk mount path.
        /// </summary>
        public string ArcPath
        {
            set { arcPath = value; }
            get { return arcPath; }
        }

        /// <summary>
        /// Index of volume. Logical disks are enumerated according to its order in logical layout.
        /// </summary>
        public int Index
        {
            set { index = value; }
            get { return index; }
        }

        /// <summary>
        /// Information about mounted disk.
        /// </summary>
        public string MountedDeviceInfo
        {
            set { mountedDeviceInfo = value; }
            get { return mountedDeviceInfo; }
        }

        /// <summary>
        /// True if the volume is used for division on other volumes
        /// </summary>
        public bool Migrate
        {
            get { return migrate; }
            set { migrate = value; }
        }

        /// <summary>
        /// True if logical disk contains operating system.
        /// </summary>
        public bool ContainsOs
        {
            // Assigning true keeps an existing OsInfo, and assigning false drops it. Only a
            // transition creates or discards the object, so repeated sets keep current data.
            set
            {
                if (value && !ContainsOs)
                {
                    osInfo = new OsInfo();
                }
                else if (!value && ContainsOs)
                {
                    osInfo = null;
                }
            }
            get { return osInfo != null; }
        }

        /// <summary>
        /// Information about operating system residing on the disk.
        /// </summary>
        public OsInfo OsInfo
        {
            get
            {
                // Check ContainsOs first; this getter throws instead of returning null.
                if (!ContainsOs)
                {
                    throw new InvalidOperationException("Parition does't contain operating system.");
                }
                return osInfo;
            }
        }

        /// <summary>
        /// True if logical disk contains operating system to migrate.
        /// </summary>
        public bool ContainsOsToMigrate
        {
            // True only when both flags hold: marked to migrate and an OS present.
            get { return migrate && ContainsOs; }
        }

        /// <summary>
        /// Volume GUID.
        /// </summary>
        public Guid MountedGuid
        {
            get { return mountedGuid; }
            set { mountedGuid = value; }
        }

        /// <summary>
        /// Path to the volume.
        /// </summary>
        public string MountedPath
        {
            // Yields the Win32 volume device path form, for example \\.\Volume{guid}, using the
            // default GUID format with hyphens.
            get { return String.Format("\\\\.\\Volume{{{0}}}", mountedGuid); }
        }

        /// <summary>
        /// Compare LogicalDisk objects.
        /// </summary>
        /// <param name="obj">Other LogicalDisk object.</param>
        /// <returns>Number greater then 0 if this LogicalDisk.Index is greater then obj.Index.
        /// Number less then 0 if this LogicalDisk.Index is less then obj.Index.
        /// Number equal to 0 if this LogicalDisk.Index is equal to obj.Index.</returns>
        public int CompareTo(object obj)
        {
            // Unlike the usual CompareTo convention, null throws here instead of sorting first.
            if (obj == null)
            {
                throw new ArgumentException(String.Format("Couldn't compare {0} object with null.", this.GetType()));
            }

            LogicalDisk ld = obj as LogicalDisk;
            if (ld != null)
            {
                // Ordering is by Index alone, so two disks with equal Index compare as equal.
                return this.Index.CompareTo(ld.Index);
            }

            throw new ArgumentException(String.Format("Couldn't compare {0} and {1} objects.",
                                                      this.GetType(), obj.GetType()));
        }

        /// <summary>
        /// Create copy of the object.
        /// </summary>
        /// <returns>Copy of the object.</returns>
        public object Clone()
        {
            // The shallow copy shares every field except osInfo, which is cloned so that changes
            // to the copy's OS data do not affect the original.
            LogicalDisk ld = (LogicalDisk) MemberwiseClone();
            if (osInfo != null)
            {
                ld.osInfo = (OsInfo) osInfo.Clone();
            }
            return ld;
        }
    }
}
