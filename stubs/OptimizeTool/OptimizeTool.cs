// Stand-in for OptimizeTool.exe, the tool the server launches to optimize one virtual machine. It
// reads the machine's config and the optimization settings, reports its four stages to the server
// through the vUtils protocol, stops when asked to break, leaves the result XML in
// <log folder>/OptimizeTool/Statistics, logs its run in <log folder>/OptimizeTool and exits with a
// CompletedProgressStatus code. It changes no disk image: every size it reports is measured from
// the files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace Dravelin.Galactica.OptimizeTool
{
    /// <summary>
    /// Exit codes. The server casts the exit code to its CompletedProgressStatus, so the values match it.
    /// </summary>
    internal enum ExitCode
    {
        Success = 0,
        WrongCommandLine = 1,
        Cancelled = 4,
        Terminated = 5,
        NoDisks = 6,
        InaccessibleDisks = 7,
        DuplicatedDisks = 8
    }

    /// <summary>
    /// One run: OptimizeTool /vm:"config" /opt:"settings" /session:"id". Stage 1 finds and opens the
    /// disks, stage 2 goes through the enabled settings, stage 3 reads each disk image through, stage 4
    /// measures the results.
    /// </summary>
    internal class Program
    {
        #region Constants

        private const string Usage = "Usage: OptimizeTool /vm:\"<.vmx or .vmc>\" /opt:\"<OptimizationSettings.xml>\" /session:\"<session id>\"";

        /// <summary>
        /// Pause after each step, so that the server's 200 ms status polls see the stages go by.
        /// </summary>
        private const int StepDelay = 100;

        private const int AskHeaderSize = 6;

        private const int SuccessfulDiskResult = 1;

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// OptimizationSettings.SettingsGroupSections; a flag's index is its position in its group.
        /// </summary>
        private static readonly string[] SettingsGroups = { "Common", "Vista" };

        #endregion

        #region Members

        private readonly object statusLock = new object();

        private readonly ResponseToolStatus status = new ResponseToolStatus();

        private readonly List<VirtualDisk> disks = new List<VirtualDisk>();

        private readonly List<string> enabledSettings = new List<string>();

        private readonly DateTime startTime = DateTime.Now;

        private volatile bool breakRequested;

        private volatile bool finished;

        private string configFile;

        private string settingsFile;

        private string sessionId;

        #endregion

        private static int Main(string[] args)
        {
            return (int)new Program().Run(args);
        }

        private ExitCode Run(string[] args)
        {
            string error = ParseCommandLine(args);
            if (error != null)
            {
                Console.Error.WriteLine(error);
                Console.Error.WriteLine(Usage);
                WriteResult(ExitCode.WrongCommandLine);
                return ExitCode.WrongCommandLine;
            }

            IntPtr protocol;
            Thread listener = null;
            if (NativeMethods.InitProtocolServer(NativeMethods.ToolTarget, sessionId, out protocol))
            {
                listener = new Thread(() => Listen(protocol));
                listener.IsBackground = true;
                listener.Start();
            }
            else
            {
                Console.Error.WriteLine("The status channel could not be opened.");
            }

            WriteLog("Optimizing " + configFile + " with " + settingsFile);
            ExitCode code;
            try
            {
                code = Optimize();
            }
            catch (OperationCanceledException)
            {
                code = ExitCode.Cancelled;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                WriteLog(ex.ToString());
                code = ExitCode.Terminated;
            }

            WriteResult(code);
            WriteLog("Finished: " + code);
            finished = true;
            if (listener != null)
            {
                listener.Join();
                NativeMethods.ReleaseProtocol(protocol);
            }
            return code;
        }

        #region Command line and inputs

        /// <summary>
        /// Reads /name:value pairs (CommandLineBuilder.AppendParam); a bare value is the session id.
        /// Returns the error, or null when everything needed is there.
        /// </summary>
        private string ParseCommandLine(string[] args)
        {
            Regex named = new Regex(@"^/(?<name>[A-Za-z]+):(?<value>.*)$", RegexOptions.Singleline);
            foreach (string arg in args)
            {
                Match match = named.Match(arg);
                string name = match.Success ? match.Groups["name"].Value.ToLowerInvariant() : "session";
                string value = match.Success ? match.Groups["value"].Value : arg;
                if (name == "vm" && configFile == null)
                    configFile = value;
                else if (name == "opt" && settingsFile == null)
                    settingsFile = value;
                else if (name == "session" && sessionId == null)
                    sessionId = value;
                else
                    return "Unexpected argument: " + arg;
            }

            if (string.IsNullOrEmpty(sessionId))
            {
                sessionId = null;
                return "No session id.";
            }
            if (string.IsNullOrEmpty(configFile) || !File.Exists(configFile))
                return "No virtual machine config: " + configFile;
            string extension = Path.GetExtension(configFile).ToUpperInvariant();
            if (extension != ".VMX" && extension != ".VMC")
                return "Not a .vmx or .vmc config: " + configFile;
            if (string.IsNullOrEmpty(settingsFile))
                return "No optimization settings.";

            // A remote server passes only the file name; the file then lies beside the tool.
            if (!Path.IsPathRooted(settingsFile))
                settingsFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settingsFile);
            try
            {
                LoadSettings();
            }
            catch (Exception ex) when (ex is IOException || ex is XmlException || ex is UnauthorizedAccessException)
            {
                return "Optimization settings unreadable: " + ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Collects the enabled flags of the settings file as "group flag" (the client maps them to names).
        /// </summary>
        private void LoadSettings()
        {
            XmlDocument document = new XmlDocument();
            document.Load(settingsFile);
            for (int group = 0; group < SettingsGroups.Length; group++)
            {
                XmlElement section = document.DocumentElement[SettingsGroups[group]];
                if (section == null)
                    continue;

                int flag = 0;
                foreach (XmlNode node in section.ChildNodes)
                {
                    XmlElement element = node as XmlElement;
                    if (element == null)
                        continue;
                    if (element.GetAttribute("value") == "1")
                        enabledSettings.Add(group + " " + flag);
                    flag++;
                }
            }
        }

        /// <summary>
        /// Disk paths of the config through vUtils; null when the config could not be read.
        /// </summary>
        private List<string> ReadDisks()
        {
            NativeMethods.ConfigFileType type = Path.GetExtension(configFile).ToUpperInvariant() == ".VMC" ?
                NativeMethods.ConfigFileType.Vmc : NativeMethods.ConfigFileType.Vmx;
            IntPtr list;
            int count;
            if (NativeMethods.GetVirtualDisks(configFile, type, out list, out count) == 0)
                return null;

            List<string> paths = new List<string>();
            for (int i = 0; i < count; i++)
                paths.Add(Marshal.PtrToStringUni(Marshal.ReadIntPtr(list, i * IntPtr.Size)));
            NativeMethods.FreeVirtualDisksList(ref list, count);
            return paths;
        }

        #endregion

        #region Stages

        private ExitCode Optimize()
        {
            // Stage 1: an empty text means "loading driver"; then each disk is found and opened.
            SetStatus(1, "", 0);
            Step();
            List<string> paths = ReadDisks();
            if (paths == null)
                return ExitCode.WrongCommandLine;
            if (paths.Count == 0)
                return ExitCode.NoDisks;

            ExitCode code = ExitCode.Success;
            for (int i = 0; i < paths.Count; i++)
            {
                SetStatus(1, Path.GetFileName(paths[i]), i * 100 / paths.Count);
                Step();
                if (disks.Exists(d => d.Path == paths[i]))
                {
                    code = code == ExitCode.Success ? ExitCode.DuplicatedDisks : code;
                    continue;
                }
                VirtualDisk disk = new VirtualDisk(paths[i]);
                disks.Add(disk);
                if (!disk.Open())
                {
                    disk.Result = (int)ExitCode.InaccessibleDisks;
                    code = code == ExitCode.Success ? ExitCode.InaccessibleDisks : code;
                }
            }
            if (code != ExitCode.Success)
                return code;

            // Stage 2: each enabled setting, as "<group index> <flag index>".
            for (int i = 0; i < enabledSettings.Count; i++)
            {
                SetStatus(2, enabledSettings[i], i * 100 / enabledSettings.Count);
                Step();
            }

            // Stage 3: each disk image read through.
            foreach (VirtualDisk disk in disks)
            {
                if (!Scan(disk))
                    return ExitCode.InaccessibleDisks;
            }

            // Stage 4: the disks measured for the result; nothing was changed, so the sizes agree.
            for (int i = 0; i < disks.Count; i++)
            {
                SetStatus(4, disks[i].Path, i * 100 / disks.Count);
                Step();
                disks[i].ResultSize = new FileInfo(disks[i].Path).Length;
                disks[i].Result = SuccessfulDiskResult;
            }
            SetStatus(4, "", 100);
            return ExitCode.Success;
        }

        private bool Scan(VirtualDisk disk)
        {
            byte[] buffer = new byte[1 << 20];
            SetStatus(3, disk.Path, 0);
            try
            {
                using (FileStream stream = new FileStream(disk.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    long length = Math.Max(stream.Length, 1), done = 0;
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        done += read;
                        SetStatus(3, disk.Path, (int)Math.Min(100, done * 100 / length));
                        CheckBreak();
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                disk.Result = (int)ExitCode.InaccessibleDisks;
                return false;
            }
            Step();
            return true;
        }

        private void Step()
        {
            CheckBreak();
            Thread.Sleep(StepDelay);
            CheckBreak();
        }

        private void CheckBreak()
        {
            if (breakRequested)
                throw new OperationCanceledException();
        }

        #endregion

        #region Status protocol

        private void SetStatus(int stage, string text, int percent)
        {
            lock (statusLock)
            {
                if (status.CurrentOperationId != stage || status.CurrentOperationString != text)
                    WriteLog("Stage " + stage + ": " + text);
                status.CurrentOperationId = stage;
                status.CurrentOperationString = text.Length < ResponseToolStatus.OperationStringLength ?
                    text : text.Substring(0, ResponseToolStatus.OperationStringLength - 1);
                for (int i = 0; i < ResponseToolStatus.OperationCount; i++)
                    status.OperationProgress[i] = i < stage - 1 ? 100 : (i == stage - 1 ? percent : 0);
            }
        }

        /// <summary>
        /// Answers the server until the run is over: GetStatus with the status, any other ask (a
        /// BreakExecution too) with a bare response header.
        /// </summary>
        private void Listen(IntPtr protocol)
        {
            byte[] ask = new byte[64];
            while (!finished)
            {
                int length = NativeMethods.ReadProtocolAsk(protocol, ask, ask.Length, 100);
                if (length < 0)
                    break;
                if (length == 0)
                    continue;

                int code = length >= AskHeaderSize ? BitConverter.ToInt32(ask, 2) : 0;
                if (code == (int)NativeMethods.ToolAskCode.BreakExecution)
                    breakRequested = true;
                byte[] response = code == (int)NativeMethods.ToolAskCode.GetStatus ?
                    StatusResponse() : BitConverter.GetBytes((short)2);
                NativeMethods.SendProtocolResponse(protocol, response, response.Length);
            }
        }

        private byte[] StatusResponse()
        {
            int size = Marshal.SizeOf(typeof(ResponseToolStatus));
            byte[] response = new byte[size];
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                lock (statusLock)
                {
                    status.TotalLength = (short)size;
                    Marshal.StructureToPtr(status, buffer, false);
                }
                Marshal.Copy(buffer, response, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return response;
        }

        #endregion

        #region Result

        /// <summary>
        /// Writes &lt;log folder&gt;/OptimizeTool/Statistics/&lt;session id&gt;.xml, the file
        /// OptimizationStatistics.LoadFrom reads. Disks not measured in stage 4 keep their first size.
        /// </summary>
        private void WriteResult(ExitCode code)
        {
            if (sessionId == null)
                return;
            try
            {
                string folder = Path.Combine(ToolLogFolder(), "Statistics");
                Directory.CreateDirectory(folder);
                string name = SessionFileName();

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "    ";
                using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, name + ".xml"), settings))
                {
                    writer.WriteStartElement("Statistics");
                    writer.WriteAttributeString("startTime", startTime.ToString(DateFormat, CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("endTime", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("result", ((int)code).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("job", "-1");

                    writer.WriteStartElement("VirtualMachineInfo");
                    foreach (VirtualDisk disk in disks)
                    {
                        writer.WriteStartElement("VirtualDisk");
                        writer.WriteAttributeString("path", disk.Path);
                        writer.WriteAttributeString("initialSize", disk.InitialSize.ToString(CultureInfo.InvariantCulture));
                        writer.WriteAttributeString("resultSize", disk.ResultSize.ToString(CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    // A disk the run did not get to carries the run's code.
                    writer.WriteStartElement("OptimizationResults");
                    foreach (VirtualDisk disk in disks)
                    {
                        writer.WriteStartElement("VirtualDisk");
                        writer.WriteAttributeString("path", disk.Path);
                        writer.WriteAttributeString("result", (disk.Result != 0 ? disk.Result : (int)code).ToString(CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("The result could not be written: " + ex.Message);
            }
        }

        /// <summary>
        /// &lt;log folder&gt;/OptimizeTool, where the client's support archive collects the tool's logs.
        /// </summary>
        private static string ToolLogFolder()
        {
            StringBuilder logFolder = new StringBuilder(260);
            NativeMethods.GetLogFolderPath(logFolder, logFolder.Capacity);
            return Path.Combine(logFolder.ToString(), "OptimizeTool");
        }

        private string SessionFileName()
        {
            string name = sessionId;
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name;
        }

        /// <summary>
        /// Adds a time-stamped line to the run's log, &lt;log folder&gt;/OptimizeTool/&lt;session id&gt;.log.
        /// </summary>
        private void WriteLog(string line)
        {
            if (sessionId == null)
                return;
            try
            {
                Directory.CreateDirectory(ToolLogFolder());
                File.AppendAllText(Path.Combine(ToolLogFolder(), SessionFileName() + ".log"),
                    DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture) + " " + line + Environment.NewLine);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("The log could not be written: " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// A disk of the machine: its sizes in bytes and its result (0 while not done, 1 success,
        /// otherwise the error code).
        /// </summary>
        private class VirtualDisk
        {
            public readonly string Path;

            public long InitialSize;

            public long ResultSize;

            public int Result;

            public VirtualDisk(string path)
            {
                Path = path;
            }

            /// <summary>
            /// True when the image can be opened for reading; measures it.
            /// </summary>
            public bool Open()
            {
                try
                {
                    using (FileStream stream = new FileStream(Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        InitialSize = ResultSize = stream.Length;
                    }
                    return true;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                    return false;
                }
            }
        }
    }
}
