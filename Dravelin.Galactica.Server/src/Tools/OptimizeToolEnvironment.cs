using Dravelin.Galactica.Server.Common.Net;

namespace Dravelin.Galactica.Server.Tools
{
	/// <summary>
	/// Where the optimizing tool runs: the host of the machine's files.
	/// </summary>
	internal class OptimizeToolEnvironment : InvToolEnvironment
	{
		private Computer sourceServer;

		public Computer SourceServer
		{
			get { return sourceServer; }
			set { sourceServer = value; }
		}

		public Computer HostServer
		{
			get { return sourceServer; }
		}
	}
}
