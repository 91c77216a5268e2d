#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using Dravelin.Galactica.Server;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Reports.Requests;

#endregion

namespace Dravelin.Galactica.Client.Helpers
{
    #region Enums

    /// <summary>
    /// What a report is selected by; the values are the DataValues of SelectReportForm's choices.
    /// </summary>
    internal enum TypeOfReport
    {
        ByJobs = 0,
        ByProfilesMachines = 1,
        All = 2
    }

    #endregion Enums

    #region Classes

    /// <summary>
    /// Asks the server for optimization reports and saves reports as XML, then converts that XML
    /// to HTML or text with the stylesheets embedded beside this class. Requesting and saving run
    /// in the background and end with RequestCompleted, raised on the thread that started them
    /// when it has a synchronization context (the UI thread).
    /// </summary>
    internal class ReportsHelper
    {
        #region Constants

        /// <summary>
        /// Logical names of the embedded stylesheets; {0} is "Html" or "Txt".
        /// </summary>
        private const string StylesheetResourceFormat = "Dravelin.Galactica.Client.Helpers.Report.{0}.xslt";
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        #endregion Constants

        #region Fields

        private static ReportsHelper instance;

        private List<OptimizationReport> statistics;
        /// <summary>
        /// The XML file of the last SaveResult, the source of ConvertTo.
        /// </summary>
        private string savedXmlPath;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised when a request (Task RequestingServer) or a save (Task SavingToFile) ends;
        /// Error holds the failure, if any.
        /// </summary>
        public event ReportCompletedEventHandler RequestCompleted;

        #endregion Events

        #region Constructors

        public ReportsHelper()
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The reports the next SaveResult writes. Requesting replaces them with the server's answer.
        /// </summary>
        public List<OptimizationReport> Statistics
        {
            set { statistics = value; }
        }

        /// <summary>
        /// File names differ by case only where the system's paths do.
        /// </summary>
        private static StringComparison PathComparison
        {
            get { return Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// The helper SelectReportForm shares.
        /// </summary>
        public static ReportsHelper Instance()
        {
            if (instance == null)
            {
                instance = new ReportsHelper();
            }
            return instance;
        }

        /// <summary>
        /// Asks the server for the reports of the request in the background; they become the
        /// Statistics to save.
        /// </summary>
        public void Requesting(ReportRequestBase request)
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(OnDoRequest);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnRequestCompleted);
            worker.RunWorkerAsync(request);
        }

        /// <summary>
        /// Writes the reports to xmlPath in the background. False when there is nothing to save;
        /// then no RequestCompleted follows.
        /// </summary>
        public bool SaveResult(string xmlPath)
        {
            if (statistics == null || statistics.Count == 0)
            {
                return false;
            }

            savedXmlPath = xmlPath;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(OnDoSave);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnSaveCompleted);
            worker.RunWorkerAsync(new object[] { xmlPath, new List<OptimizationReport>(statistics) });
            return true;
        }

        /// <summary>
        /// Makes path from the last saved XML: "Xml" keeps the XML (copied when path is another
        /// file), "Html" and "Txt" transform it with the embedded stylesheet.
        /// </summary>
        public void ConvertTo(string path, object formatTag)
        {
            if (savedXmlPath == null)
            {
                throw new InvalidOperationException("No report has been saved to convert.");
            }

            string format = formatTag == null ? string.Empty : formatTag.ToString();
            if (string.Equals(format, "Xml", StringComparison.OrdinalIgnoreCase))
            {
                if (!string.Equals(Path.GetFullPath(path), Path.GetFullPath(savedXmlPath), PathComparison))
                {
                    File.Copy(savedXmlPath, path, true);
                }
                return;
            }

            string stylesheet;
            if (string.Equals(format, "Html", StringComparison.OrdinalIgnoreCase))
            {
                stylesheet = "Html";
            }
            else if (string.Equals(format, "Txt", StringComparison.OrdinalIgnoreCase))
            {
                stylesheet = "Txt";
            }
            else
            {
                throw new ArgumentException("Unknown report format: " + format, "formatTag");
            }

            string resourceName = string.Format(StylesheetResourceFormat, stylesheet);
            XslCompiledTransform transform = new XslCompiledTransform();
            using (Stream stream = typeof(ReportsHelper).Assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new InvalidOperationException("The stylesheet " + resourceName + " is not embedded.");
                }
                using (XmlReader reader = XmlReader.Create(stream))
                {
                    transform.Load(reader);
                }
            }
            transform.Transform(savedXmlPath, path);
        }

        private void OnDoRequest(object sender, DoWorkEventArgs e)
        {
            e.Result = RemotingHelper.Instance().Server.GetOptimizationReports((ReportRequestBase)e.Argument);
        }

        private void OnRequestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                statistics = (List<OptimizationReport>)e.Result;
            }
            RaiseCompleted(TypeOfReportWorking.RequestingServer, e.Error);
        }

        private void OnDoSave(object sender, DoWorkEventArgs e)
        {
            object[] arguments = (object[])e.Argument;
            WriteReports((string)arguments[0], (List<OptimizationReport>)arguments[1]);
        }

        private void OnSaveCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RaiseCompleted(TypeOfReportWorking.SavingToFile, e.Error);
        }

        private void RaiseCompleted(TypeOfReportWorking task, Exception error)
        {
            if (RequestCompleted != null)
            {
                ReportCompletedStatus status = error == null ? ReportCompletedStatus.Succeeded : ReportCompletedStatus.Failed;
                RequestCompleted(this, new ReportCompletedEventArgs(status, task, error));
            }
        }

        /// <summary>
        /// Writes one Machine element per machine (in the order the machines first appear) with
        /// one Run element per report of it:
        /// OptimizationReports/Machine[@projectId,@repositoryId,@machineId,@project,@name,@configFile]
        ///   /Run[@start,@end,@result,@resultCode,@job]
        ///     /VirtualDisk[@path,@initialSize,@resultSize,@result]
        ///       /Volume[@letter,@osType] and /OS[@type,@volume,@result].
        /// Sizes are bytes; results are the codes the statistics hold.
        /// </summary>
        private static void WriteReports(string xmlPath, List<OptimizationReport> reports)
        {
            List<List<OptimizationReport>> machines = new List<List<OptimizationReport>>();
            foreach (OptimizationReport report in reports)
            {
                if (report.statistics == null)
                {
                    continue;
                }
                List<OptimizationReport> runs = machines.Find(delegate(List<OptimizationReport> m) { return m[0].machineId.EqualTo(report.machineId); });
                if (runs == null)
                {
                    runs = new List<OptimizationReport>();
                    machines.Add(runs);
                }
                runs.Add(report);
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "    ";
            Dictionary<int, IProject> projects = new Dictionary<int, IProject>();
            using (XmlWriter writer = XmlWriter.Create(xmlPath, settings))
            {
                writer.WriteStartElement("OptimizationReports");
                writer.WriteAttributeString("created", DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture));
                foreach (List<OptimizationReport> runs in machines)
                {
                    VirtualMachineId id = runs[0].machineId;
                    IProject project = GetProject(projects, id.ProjectId);
                    IVirtualMachine machine = GetMachine(project, id);

                    writer.WriteStartElement("Machine");
                    writer.WriteAttributeString("projectId", id.ProjectId.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("repositoryId", id.RepositoryId.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("machineId", id.MachineId.ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("project", project != null ? project.Name : string.Empty);
                    writer.WriteAttributeString("name", machine != null ? machine.Name : string.Empty);
                    writer.WriteAttributeString("configFile", machine != null ? machine.ConfigFilePath : string.Empty);
                    foreach (OptimizationReport run in runs)
                    {
                        WriteRun(writer, run.statistics);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }

        private static void WriteRun(XmlWriter writer, IOptimizationStatistics run)
        {
            writer.WriteStartElement("Run");
            writer.WriteAttributeString("start", run.OptimizationStartDateTime.ToString(DateFormat, CultureInfo.InvariantCulture));
            writer.WriteAttributeString("end", run.OptimizationEndDateTime.ToString(DateFormat, CultureInfo.InvariantCulture));
            writer.WriteAttributeString("result", run.OptimizationResult.ToString());
            writer.WriteAttributeString("resultCode", ((int)run.OptimizationResult).ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("job", run.JobId.ToString(CultureInfo.InvariantCulture));
            for (int disk = 0; disk < run.VirtualDiskCount; disk++)
            {
                writer.WriteStartElement("VirtualDisk");
                writer.WriteAttributeString("path", run.VirtualDiskPath(disk));
                writer.WriteAttributeString("initialSize", run.VirtualDiskInitialSize(disk).ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("resultSize", run.VirtualDiskResultSize(disk).ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("result", run.VirtualDiskOptimizationResult(disk).ToString(CultureInfo.InvariantCulture));
                for (int volume = 0; volume < run.VirtualDiskVolumeCount(disk); volume++)
                {
                    writer.WriteStartElement("Volume");
                    writer.WriteAttributeString("letter", Letter(run.VolumeLetter(disk, volume)));
                    writer.WriteAttributeString("osType", run.VolumeOsType(disk, volume).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                for (int os = 0; os < run.VirtualDiskOsCount(disk); os++)
                {
                    writer.WriteStartElement("OS");
                    writer.WriteAttributeString("type", run.OsType(disk, os).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("volume", Letter(run.OsVolumeLetter(disk, os)));
                    writer.WriteAttributeString("result", run.OsOptimizationResult(disk, os).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// A blank or unset letter is written as an empty attribute.
        /// </summary>
        private static string Letter(char letter)
        {
            return char.IsWhiteSpace(letter) || char.IsControl(letter) ? string.Empty : letter.ToString();
        }

        private static IProject GetProject(Dictionary<int, IProject> projects, int projectId)
        {
            IProject project;
            if (!projects.TryGetValue(projectId, out project))
            {
                project = RemotingHelper.Instance().Server.GetProject(projectId);
                projects[projectId] = project;
            }
            return project;
        }

        /// <summary>
        /// The machine of the id as the server has it now; null when it has been removed.
        /// </summary>
        private static IVirtualMachine GetMachine(IProject project, VirtualMachineId id)
        {
            if (project == null)
            {
                return null;
            }
            if (id.RepositoryId == -1)
            {
                return project.GetMachine(id.MachineId);
            }
            if (project.GetRepository(id.RepositoryId) == null)
            {
                return null;
            }
            return RemotingHelper.Instance().Server.GetRepositoryMachine(new RepositoryId(id.ProjectId, id.RepositoryId), id.MachineId);
        }

        #endregion Methods
    }

    #endregion Classes
}
