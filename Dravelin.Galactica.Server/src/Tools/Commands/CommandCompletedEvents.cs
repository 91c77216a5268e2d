namespace Dravelin.Galactica.Server.Tools.Commands
{
	internal delegate void CommandCompletedEventHandler(object sender, CommandCompletedEventArgs e);

	/// <summary>
	/// Implicitly numbered: Succeeded is 0, Failed 1, Cancelled 2.
	/// </summary>
	internal enum CommandCompletedStatus
	{
		Succeeded, /* The operation completed.*/ 
		Failed, /* The operation did not complete.*/ 
		Cancelled /* The operation was cancelled.*/ 
	}
}
