using System;
using System.Runtime.InteropServices;

namespace Dravelin.Galactica.Client.Objects.Net
{
	/// <summary>
	/// Fields map one to one onto a native structure with Unicode strings. Reordering them or
	/// changing their types breaks marshalling.
	/// </summary>
	[Serializable]
	[StructLayout( 
	 LayoutKind.Sequential,
	 CharSet = CharSet.Unicode)
	]
	internal struct NetResource
	{
		public NetResourceEnums.ResourceScope	Scope;
		public NetResourceEnums.ResourceType	Type;
		public NetResourceEnums.ResourceDisplayType DisplayType;
		public NetResourceEnums.ResourceUsage	Usage;
		public string							LocalName;
		public string							RemoteName;
		public string							Comment;
		public string							Provider;
	}

	/// <summary>
	/// The layout is sequential with ANSI strings. NetType is the only 16-bit field, so the field
	/// order fixes the padding.
	/// </summary>
	[StructLayout( 
	 LayoutKind.Sequential,
	 CharSet = CharSet.Ansi
	)
	] 
	internal struct NetInfo
	{
		public int		Structure;
		public int		ProviderVersion;
		public int		Status;
		public int		Characteristics;		 
		public IntPtr	Handle;
		public short	NetType;
		public int		Printers;
		public int		Drives;
	}

	#region NetResourceEnums 

	internal static class NetResourceEnums
	{
		/// <summary>
		/// Values run 0 to 11 in declaration order.
		/// </summary>
		public enum ResourceDisplayType
		{
			Generic,Domain,Server,Share,File,
			Group, Network, Root, ShareAdmin,
			Directory, Tree, NdsContainer
		}

		//Do not change the order - it is important for some methods!!!
		//some subsets are in correct order, some of them are not.
		public enum ResourceScope
		{
			/// <summary>
			/// The values are consecutive, not flags: GlobalNet is 2, Remembered 3, Recent 4 and
			/// Context 5. Inserting a member shifts all the later ones.
			/// </summary>
			Connected = 0x00000001,
			GlobalNet,
			Remembered,
			Recent,
			Context,
		}
		
		public enum ResourceType
		{			
			Any			= 0x00000000,
			Disk		= 0x00000001,
			Print		= 0x00000002,
			Reserved	= 0x00000008,
			/// <summary>
			/// This is the only negative value and sits outside the listed bit values.
			/// </summary>
			Unknown		= -1,
		}

		//Do not change the order - it is important for some methods!!!
		//some subsets are in correct order, some of them are not.
		public enum ResourceUsage
		{			
			Connectable	 = 0x00000001,
			Container	 = 0x00000002,
			NoLocalDrive = 0x00000004,
			Sibling		 = 0x00000008,
			Attached	 =  0x00000010,
			/// <summary>
			/// 0x01 | 0x02 | 0x10 gives 0x13. NoLocalDrive and Sibling are left out.
			/// </summary>
			All			 = (Connectable | Container | Attached),
			/// <summary>
			/// The top bit needs unchecked, which makes the value negative as an int.
			/// </summary>
			Reserved     = unchecked((int) 0x80000000)			
		}
	}
	#endregion NetResourceEnums
}
