using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Properties;
using Dravelin.Galactica.Server;
using Dravelin.Shared.Networking.Logging;

namespace Dravelin.Galactica.Client.Tools.Commands
{
	internal delegate void CommandCompletedEventHandler
		(object sender, CommandCompletedEventArgs e);

	/// <summary>
	/// Succeeded is 0, so the enum's default value reads as success.
	/// </summary>
	internal enum CommandCompletedStatus
	{
		Succeeded,
		Failed,
		Cancelled  
	}
}
