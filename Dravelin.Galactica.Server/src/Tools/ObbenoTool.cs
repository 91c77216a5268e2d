using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Dravelin.Shared;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Tools.Protocol;

namespace Dravelin.Galactica.Server.Tools
{
	/// <summary>
	/// A tool the server runs on this machine: the tool's file and protocol support come from the
	/// attributes of its ObbenoUtility member; a running tool is asked for its status and told to
	/// break through the protocol session of its session id.
	/// </summary>
	internal abstract class ObbenoTool
	{
		private readonly ObbenoUtility utility;
		private readonly string sessionId;
		private readonly InvToolEnvironment environment;
		private IntPtr protocolSession = IntPtr.Zero;
		private bool running;

		protected ObbenoTool(ObbenoUtility utility, string sessionId, InvToolEnvironment environment)
		{
			this.utility = utility;
			this.sessionId = sessionId;
			this.environment = environment;
		}

		protected string SessionId
		{
			get { return sessionId; }
		}

		private FieldInfo UtilityField
		{
			get { return typeof(ObbenoUtility).GetField(utility.ToString()); }
		}

		public bool SupportProtocol
		{
			get { return UtilityField.IsDefined(typeof(SupportProtocolAttribute), false); }
		}

		/// <summary>
		/// Runs the tool with the command line and waits for it; returns its exit code. A tool can
		/// only be launched on this machine: another host gives RLFailedToConnectToRemoteHost.
		/// </summary>
		protected int Launch(string arguments)
		{
			if (environment.HostServer != null && !environment.HostServer.Local)
				throw new ObbenoToolException((int)Events.CompletedProgressStatus.RLFailedToConnectToRemoteHost);
			ToolExeFileAttribute exeFile = (ToolExeFileAttribute)Attribute.GetCustomAttribute(UtilityField, typeof(ToolExeFileAttribute));
			string toolPath = Path.Combine(Path.GetDirectoryName(typeof(ObbenoTool).Assembly.Location), exeFile.FileName);
			Log.InfoFormat("Launch {0} {1}", toolPath, arguments);
			ToolLauncher launcher = new ToolLauncher();
			running = true;
			try
			{
				launcher.LaunchLocalTool(toolPath, arguments, true);
				string line;
				while ((line = launcher.ReadLine()) != null)
					Log.Info(line);
				return launcher.WaitForExit();
			}
			finally
			{
				lock (this)
				{
					running = false;
					if (protocolSession != IntPtr.Zero)
						ObbenoProtocol.ReleaseProtocol(protocolSession);
					protocolSession = IntPtr.Zero;
				}
			}
		}

		/// <summary>
		/// Sends an ask to the running tool; with the wait option it waits for a tool that is still
		/// starting.
		/// </summary>
		private bool Ask(ObbenoToolProtocolEnums.ObbenoToolAskCode code, ObbenoProtocolEnums.ObbenoProtocolOptions options)
		{
			if (!running || (protocolSession == IntPtr.Zero &&
				!ObbenoProtocol.InitProtocolClient(utility, environment.HostServer == null ? "." : environment.HostServer.Name, sessionId,
					(int)options, out protocolSession)))
				return false;
			return ObbenoProtocol.SetProtocolOptions(protocolSession, options) && ObbenoProtocol.SendProtocolAsk(protocolSession, (int)code);
		}

		/// <summary>
		/// The running tool's status; null when it doesn't answer.
		/// </summary>
		public ObbenoToolContainers.ResponseToolStatus GetToolStatus()
		{
			lock (this)
			{
				if (!Ask(ObbenoToolProtocolEnums.ObbenoToolAskCode.GetStatus, ObbenoProtocolEnums.ObbenoProtocolOptions.ExitIfServerNotReady))
					return null;
				int size = Marshal.SizeOf(typeof(ObbenoToolContainers.ResponseToolStatus));
				IntPtr buffer = Marshal.AllocCoTaskMem(size);
				try
				{
					if (!ObbenoProtocol.GetProtocolResponse(protocolSession, buffer, size))
						return null;
					return (ObbenoToolContainers.ResponseToolStatus)Marshal.PtrToStructure(buffer, typeof(ObbenoToolContainers.ResponseToolStatus));
				}
				finally
				{
					Marshal.FreeCoTaskMem(buffer);
				}
			}
		}

		/// <summary>
		/// Tells the running tool to stop.
		/// </summary>
		public void BreakExecution()
		{
			lock (this)
			{
				if (!Ask(ObbenoToolProtocolEnums.ObbenoToolAskCode.BreakExecution, ObbenoProtocolEnums.ObbenoProtocolOptions.WaitIfServerOffline))
					throw new InvException("Couldn't ask the tool to break its execution.");
			}
		}
	}
}
