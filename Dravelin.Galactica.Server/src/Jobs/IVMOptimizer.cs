/*
 * Contract for a startable, stoppable job that exposes its host Computer, completion and progress
 * events, and a settable AutoResetEvent.
 */
using System.Threading;
using Dravelin.Galactica.Server.Common.Net;
using Dravelin.Galactica.Server.Tools;
using Dravelin.Galactica.Server.Events;

namespace Dravelin.Galactica.Server.Jobs
{
	interface IVMOptimizer
	{
		event CompletedProgressEventHandler completedEvent;
		event ProgressEventHandler progressEvent;
		/// <summary>
		/// Represents the source system.
		/// </summary>
		Computer HostServer { get; }
		AutoResetEvent StartedEvent { get; set; }
		void Start();
		void Stop();
	}
}
