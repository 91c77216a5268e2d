using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Tools.Commands;

namespace Dravelin.Galactica.Server.Tools
{
	/// <summary>
	/// The optimizing tool: it optimizes the disks of one machine in the session it is given.
	/// </summary>
	internal class OptimizeTool : ObbenoTool
	{
		public OptimizeTool(string sessionId, OptimizeToolEnvironment environment)
			: base(ObbenoUtility.OptimizeTool, sessionId, environment)
		{
		}

		/// <summary>
		/// Runs the tool to its end; returns its exit code, a CompletedProgressStatus.
		/// </summary>
		public int RunOptimizing(OptimizeParams args)
		{
			CommandLineBuilder builder = new CommandLineBuilder();
			builder.AppendParam("session", SessionId);
			return Launch(args.CommandLine + " " + builder);
		}
	}
}
