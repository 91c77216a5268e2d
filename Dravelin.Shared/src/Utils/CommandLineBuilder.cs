/*
 * Collects named parameters, each wrapped in double quotes, into one argument string for starting
 * a tool.
 */
using System.Text;

namespace Dravelin.Shared.Utils
{
    /// <summary>
    /// Builds a tool's command line: named parameters as /name:"value".
    /// </summary>
    public class CommandLineBuilder
    {
        private readonly StringBuilder commandLine = new StringBuilder();

        public void AppendParam(string name, string value)
        {
            commandLine.AppendFormat(" /{0}:{1}", name, Quote(value));
        }

        private static string Quote(string value)
        {
            return "\"" + value + "\"";
        }

        public override string ToString()
        {
            // Each parameter is appended with a leading space, and trimming drops only the first,
            // so two parameters give /a:"1" /b:"2".
            return commandLine.ToString().TrimStart();
        }
    }
}
