/*
 * Gathers what a tool run needs: OptimizeParams joins arguments into one space-separated command
 * line and keeps a list of extra file paths, both read back through properties.
 */
namespace Dravelin.Galactica.Server.Tools.Commands 
{
	#region CommandParamsBase

	internal abstract class CommandParamsBase 
	{
		protected CommandParamsBase() 
		{
		}
	}

	#endregion

	#region OptimizeParams

	/// <summary>
	/// What a tool run needs: its command line and the files that go with the tool.
	/// </summary>
	internal class OptimizeParams : CommandParamsBase 
	{
		private readonly System.Collections.Generic.List<string> additionalFiles = new System.Collections.Generic.List<string>();
		private readonly System.Text.StringBuilder commandLine = new System.Text.StringBuilder();

		public void AddAdditionalFile(string path)
		{
			additionalFiles.Add(path);
		}

		public void AddCommandParam(string param)
		{
			// A space goes in only once text exists, so adding "a" then "b" gives "a b" with no
			// leading space; arguments are not quoted.
			commandLine.Append(commandLine.Length > 0 ? " " : string.Empty).Append(param);
		}

		internal string[] AdditionalFiles
		{
			// ToArray returns a new array each call, so changing it leaves the stored list as it
			// was.
			get{ return additionalFiles.ToArray(); }
		}

		internal string CommandLine
		{
			get{ return commandLine.ToString(); }
		}
	}

	#endregion
}
