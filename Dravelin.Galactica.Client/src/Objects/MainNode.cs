/*
 * Tree node carrying a display name and a string tag, both set by the constructor and changeable
 * afterwards. The constructor passes neither value to the base node, so they are not applied to
 * the node's own text here.
 */
using Infragistics.Win.UltraWinTree;

namespace Dravelin.Galactica.Client.Objects
{
	/// <summary>
	/// Summary description for MainNode.
	/// </summary>
	internal class MainNode : UltraTreeNode
	{
		#region Private_fields

		private string displayName;

		private string tag;

		#endregion
		#region Constructors

		internal MainNode ( string displayName, string tag )
		{
			this.displayName = displayName;
			this.tag = tag;
		}

		#endregion 
		#region Properties

		internal string DisplayName
		{
			get
			{
				return displayName;
			}
			set
			{
				displayName = value;
			}
		}

		internal string Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		#endregion
	}
}
