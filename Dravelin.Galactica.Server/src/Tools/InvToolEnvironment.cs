/*
 * Declares an interface that exposes a host Computer, plus a task lifecycle status enum.
 */
using Dravelin.Galactica.Server.Common.Net;

namespace Dravelin.Galactica.Server.Tools
{
	interface InvToolEnvironment
	{
		Computer HostServer { get; }
	}
	
	enum TaskStatus
	{
		NotStarted = 0,	
		Running = 1,
	
		Succeeded = 2,
		Failed = 3,
		Stopped = 4,
		StopPending = 5,
		Paused = 6
	}
}
