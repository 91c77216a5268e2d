/*
 * Moves optimization statistics files for a virtual machine out of a Statistics folder under the
 * tool's log directory and into that machine's reports folder within its project. It can also
 * write a one-element result XML straight into that folder. Both methods look up the project
 * through GalacticaServer and throw InvException if it is absent. A static lock stops two moves
 * from running at once.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using Dravelin.Shared;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Net;

namespace Dravelin.Galactica.Server.Reports
{
  /// <summary>
  /// Handles the process of moving post-optimization reports from the optimized machines to the Galactica Server machine.
  /// </summary>
  internal class DeploymentManager
  {
    /// <summary>
    /// A path relative to the tool's log directory; it is joined to that directory at run time.
    /// </summary>
    private static readonly string ToolResultFolder = @"OptimizeTool\Statistics";
    #region Methods
    /// <summary>
    /// Copy optimization result (optimity system output).
    /// </summary>
    /// <param name="sourceServer">Server where optimize was performed.</param>
    /// <param name="machineId">Optimized machine unique id.</param>
    /// <param name="sessionId">Optimization session id.</param>
    public static bool GetOptimizationResult(Computer sourceServer, VirtualMachineId machineId, string sessionId) {
      // 'sourceSever' argument never used.
      StringBuilder logFolder = new StringBuilder(260);
      // Fills the builder with the log folder path, passing the builder's capacity as the buffer
      // size.
      Tools.Protocol.ObbenoProtocol.GetLogFolderPath(logFolder, logFolder.Capacity);
      string logDirectory = logFolder.ToString();
      if (!Directory.Exists(logDirectory)) {
        // A missing log directory is treated as an error and throws, whereas a missing Statistics
        // subfolder only returns false.
        throw new InvException(String.Format("Log directory {0} does not found.", logDirectory));
      }
      
      string statisticsPath = Path.Combine(logDirectory, ToolResultFolder);

      Projects.Project project = GalacticaServer.Instance().GetProject(machineId.ProjectId) as Projects.Project;
      if (project == null) {
        throw new InvException("Project does not found.");
      }
      string deploymentReportsPath = project.GetMachineReportsPath(machineId);

      lock (LogsLock) {
        if (Directory.Exists(statisticsPath)) {
          // Only the part before the first "--" identifies the files. For example, "abc--2"
          // becomes "abc", and the search then matches "*abc*" in every subfolder.
          int separatorIndex = sessionId.IndexOf("--");
          if (separatorIndex != -1) {
            sessionId = sessionId.Substring(0, separatorIndex);
          }

          string[] statisticFiles = Directory.GetFiles(statisticsPath, string.Format("*{0}*", sessionId), SearchOption.AllDirectories);
          if (statisticFiles.Length == 0) {
            Log.Warn("Statistics files was not found.");
            // Finding no matching files is reported as false rather than thrown.
            return false;
          }
          bool moved = true;
          foreach (string statisticFile in statisticFiles) {
            // Move attaching file to the Reports directory.
            string movedStatisticFile = Path.Combine(deploymentReportsPath, Path.GetFileName(statisticFile));
            try {
              // Copying with overwrite and then deleting the source makes a move that also
              // replaces an older report. If the copy fails, the source file is kept.
              Directory.CreateDirectory(deploymentReportsPath);
              File.Copy(statisticFile, movedStatisticFile, true);
              File.Delete(statisticFile);
            } catch (IOException exception) {
              Log.Error(exception);
              // One failed file does not stop the loop; the rest are still tried, and the method
              // returns false at the end.
              moved = false;
            } catch (UnauthorizedAccessException exception) {
              Log.Error(exception);
              moved = false;
            }
          }
          return moved;
        }
      }

      // This is reached only when the Statistics folder does not exist.
      return false;
    }

    /// <summary>
    /// Generate fake optimization result (for tests).
    /// </summary>
    /// <param name="machineId">Optimized machine unique id.</param>
    /// <param name="sessionId">Optimization session id.</param>
    public static void GenerateFakeResult(VirtualMachineId machineId, string sessionId, int resultCode) {
      Projects.Project project = GalacticaServer.Instance().GetProject(machineId.ProjectId) as Projects.Project;
      if (project == null) {
        throw new InvException("Project does not found.");
      }
      string deploymentReportsPath = project.GetMachineReportsPath(machineId);
      Directory.CreateDirectory(deploymentReportsPath);

      // The file name is the whole session id, with no "--" trimming. For example, session "s1"
      // with resultCode 3 produces s1.xml containing <Statistics startTime=... endTime=...
      // result="3"/>. Any existing file of that name is overwritten.
      string resultFile = Path.Combine(deploymentReportsPath, sessionId + ".xml");
      XmlWriterSettings settings = new XmlWriterSettings();
      settings.Indent = true;
      settings.IndentChars = "    ";
      // XmlWriter.Create is outside the try, so a failure to create the file propagates to the
      // caller instead of being logged.
      XmlWriter xmlWriter = XmlWriter.Create(resultFile, settings);
      try {
        xmlWriter.WriteStartElement(RootSection);
        xmlWriter.WriteAttributeString(StartTimeAttribute, DateTime.Now.ToString());
        xmlWriter.WriteAttributeString(EndTimeAttribute, DateTime.Now.ToString());
        xmlWriter.WriteAttributeString(ResultAttribute, resultCode.ToString());
        xmlWriter.WriteEndElement();
      } catch (Exception e) {
        // Errors while writing are logged and swallowed, so the caller cannot tell whether the
        // file is complete.
        Log.ErrorFormat("Error while generate result statistics. {0}", e.Message);
      } finally {
        xmlWriter.Close();
      }
    }

    #endregion

    #region Private fields
    /// <summary>
    /// Element and attribute names used by GenerateFakeResult.
    /// </summary>
    private static string RootSection = "Statistics";
    private static string ResultAttribute = "result";
    private static string StartTimeAttribute = "startTime";
    private static string EndTimeAttribute = "endTime";
    /// <summary>
    /// Shared by all callers of GetOptimizationResult, so only one move from the statistics folder
    /// runs at a time in the process.
    /// </summary>
    private static readonly object LogsLock = new object();
    #endregion
  }
}
