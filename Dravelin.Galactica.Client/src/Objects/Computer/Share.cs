/*
 * Computer object that adds a settable path string.
 */
namespace Dravelin.Galactica.Client.Objects.Computer
{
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
