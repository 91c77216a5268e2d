using System;

namespace Dravelin.Galactica.Server.Common.Net
{
    /// <summary>
    /// Network information
    /// </summary>
    internal struct NetInfo
    {
        /// <summary>
        /// The size, in bytes, of the WNetConnectionInfo.
        /// </summary>
        public int Structure;

        /// <summary>
        /// Version data. The version information identifies the network provider of the connection. If the network provider does 
        /// not return version information, the value of this member is 0.
        /// </summary>
        public int ProviderVersion;

        /// <summary>
        /// Connection status. One of the Network Status Values.
        /// </summary>
        public int Status;

        /// <summary>
        /// Connection characteristics. If this member is nonzero, call the WNetGetConnectionA function giving it lpName. 
        /// The function returns the Connection Characteristic Values.
        /// </summary>
        public int Characteristics;

        /// <summary>
        /// Handle used for the connection. If the Flags member has connection flag value 1 (CONNECT_INTERACTIVE), the handle is not returned.
        /// </summary>
        public IntPtr Handle;

        /// <summary>
        /// Network type. The low word contains the provider type (such as LM, windows,or NetWare). The high word contains the network type (for..
        /// ...example, the high word of LM's value is 9). For a list of common network types, see the WNet_Connection_Type section later in this spec.
        /// </summary>
        public short NetType;

        /// <summary> 
        /// Reserved; do not use.
        /// </summary>
        public int Printers;

        /// <summary> 
        /// Reserved; do not use.
        /// </summary>
        public int Drives;
    }


    /// <summary>
    /// Network resource information
    /// </summary>
    [Serializable]
    internal struct NetResource
    {
        /// <summary>
        /// Scope of the entry
        /// </summary>
        public NetResourceEnums.ResourceScope Scope;

        /// <summary>
        /// Resource type
        /// </summary>
        public NetResourceEnums.ResourceType Type;

        /// <summary>
        /// Display type
        /// </summary>
        public NetResourceEnums.ResourceDisplayType DisplayType;

        /// <summary>
        /// Resource usage
        /// </summary>
        public NetResourceEnums.ResourceUsage Usage;

        /// <summary>
        /// Resource local name
        /// </summary>
        public string LocalName;

        /// <summary>
        /// Resource remote name
        /// </summary>
        public string RemoteName;

        /// <summary>
        /// Comment
        /// </summary>
        public string Comment;

        /// <summary>
        /// Provider name
        /// </summary>
        public string Provider;
    }


    /// <summary>
    /// Network resource enumerations
    /// </summary>
    internal static class NetResourceEnums
    {
        /// <summary>
        /// Display type
        /// </summary>
        public enum ResourceDisplayType { Generic, Domain, Server, Share, File, Group, Network, Root, ShareAdmin, Directory, Tree, NdsContainer };

        /// <summary>
        /// Scope
        /// </summary>
        public enum ResourceScope { Connected = 0x01, GlobalNet = 0x02, Remembered = 0x03, Recent = 0x04, Context = 0x05 }
        
        /// <summary>
        /// Resource type
        /// </summary>
        public enum ResourceType { Any = 0, Disk = 0x01, Print = 0x02, Reserved = 0x08, Unknown = -1 }

        /// <summary>
        /// Resource usage
        /// </summary>
        public enum ResourceUsage { Connectable = 0x01, Container = 0x02, NoLocalDrive=0x04, Sibling =0x08, Attached = 0x10, All = (Connectable | Container | Attached), Reserved = unchecked((int) 0x80000000) }
    }
}
