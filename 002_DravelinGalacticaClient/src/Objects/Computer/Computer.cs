using System;

namespace Dravelin.Galactica.Client.Objects.Computer
{
	[Serializable]
	internal abstract class ComputerObject
	{
		private string name;

		public string Name
		{
			get { return name; }
			set	{ name = value; }
		}
	}


	/// <summary>
	/// Not marked Serializable itself, even though its base class is.
	/// </summary>
	internal class Share: ComputerObject
	{
		private string path;

		public string Path
		{
			get { return path; }
			set	{ path = value; }
		}
	}

}
