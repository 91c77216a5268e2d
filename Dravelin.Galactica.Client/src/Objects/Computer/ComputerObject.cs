/*
 * A serializable abstract base that gives derived computer objects a settable name.
 */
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
}
