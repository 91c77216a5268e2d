using System.Diagnostics;
using System.IO;

namespace Dravelin.Shared.Utils
{
    /// <summary>
    /// Starts a tool that lies beside the program and reads what it writes.
    /// </summary>
    public class ToolLauncher
    {
        private Process process;

        public void LaunchLocalTool(string fileName, string arguments, bool redirectOutput)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(InvApplication.ExecutableDirectory, fileName), arguments);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.RedirectStandardOutput = redirectOutput;
            process = Process.Start(startInfo);
        }

        /// <summary>
        /// The next line of the tool's output; null at its end.
        /// </summary>
        public string ReadLine()
        {
            return process.StandardOutput.ReadLine();
        }

        /// <summary>
        /// Fills the buffer from the tool's output; fewer bytes are read only at its end.
        /// </summary>
        public int ReadBytes(byte[] buffer)
        {
            int count = 0;
            int read;
            while (count < buffer.Length && (read = process.StandardOutput.BaseStream.Read(buffer, count, buffer.Length - count)) > 0)
                count += read;
            return count;
        }

        /// <summary>
        /// Waits for the tool to end; returns its exit code.
        /// </summary>
        public int WaitForExit()
        {
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
