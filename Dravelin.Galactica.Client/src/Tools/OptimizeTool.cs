/*
 * Runs the local optimizer program through one shared instance and blocks while it reads the
 * program's text output line by line. RunOptimizing starts the tool with the command line from the
 * parameters, then CheckProgress handles the output. Progress lines raise ProgressChanged, and a
 * zero status line ends the run. A nonzero status, the end of output, or a non-blank line that
 * does not match the pattern throws InvException.
 */
using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Dravelin.Galactica.Server.Tools.Commands;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Shared.Utils;
using Dravelin.Shared;
namespace Dravelin.Galactica.Client.Tools
{
	internal class OptimizeTool
	{
		#region fields
		private static readonly string OptimizerToolFileName = "optimizer.exe";
		/// <summary>
		/// For example, "Status: 3 disk full" gives the name Status, the value 3 and the message
		/// "disk full".
		/// </summary>
		private static readonly Regex ProgressRegex = new Regex(@"^(?<name>Progress|Status): (?<value>\d+) ?(?<message>.+)?$",
			RegexOptions.Compiled);
		/// <summary>
		/// Created once when the type loads and shared through Current.
		/// </summary>
		private static OptimizeTool current = new OptimizeTool();
		#endregion fields

		#region ctor

		private OptimizeTool()
		{
			this.toolLauncher = new ToolLauncher();
		}

		#endregion ctor

		public static OptimizeTool Current
		{
			get { return current; }
		}

		private string GetCommandForOptimizing(OptimizeParams args)
		{
			return args.CommandLine;
		}

		/// <summary>
		/// Throws when the launcher returns a different count than the requested size.
		/// </summary>
		private byte[] ReadBytes(int size)
		{
			byte[] messageBuffer = new byte[size];
			if (this.toolLauncher.ReadBytes(messageBuffer) != size)
			{
				throw new InvException(Translator.GetString("ME_WrongToolOutput"));
			}
			return messageBuffer;
		}

		private void CheckProgress()
		{
			while (true)
			{
				string message = this.toolLauncher.ReadLine();
				// A null line means the output ended before any status line arrived.
				if (message == null)
				{
					throw new InvException(Translator.GetString("ME_ToolFailed"));
				}

				Match m = ProgressRegex.Match(message);
				if (m.Success)
				{
					string messageType = m.Groups["name"].Value;
					// The pattern allows only digits, but a very long number still makes int.Parse
					// throw.
					int result = int.Parse(m.Groups["value"].Value);
					string textMessage = m.Groups["message"].Value;
					switch (messageType)
					{
						case "Progress":
							// this is progress indexator
							if (this.ProgressChanged != null)
							{
								this.ProgressChanged(this, new ProgressChangedEventArgs(result, null));
							}
							break;
						case "Status":
							// The code is put right before the text, so the example above throws
							// "3disk full".
							if (result != 0)
								throw new InvException(result.ToString() + textMessage);
							else
								return;
					}
				}
				else if (message != string.Empty)
				{
					// Blank lines are skipped.
					throw new InvException(Translator.GetString("ME_WrongToolOutput"));
				}
			}
		}

		public void RunOptimizing(OptimizeParams args)
		{
			this.toolLauncher.LaunchLocalTool(OptimizerToolFileName, this.GetCommandForOptimizing(args), true);
			this.CheckProgress();
		}

		#region members Dravelin.Galactica.Client.OptimizeTool

		private ToolLauncher toolLauncher;

		#endregion members Dravelin.Galactica.OptimizeTool

		/// <summary>
		/// Raised on the thread that calls RunOptimizing, before the call returns.
		/// </summary>
		public event ProgressChangedEventHandler ProgressChanged;
	}
}
