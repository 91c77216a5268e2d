/*
 * Gathers diagnostic logs into a timestamped zip in the temp folder, and deletes old .log files on
 * request. PrepareLogsToSend fills a working folder from the local logs subfolders, the client and
 * server log files, per-machine server logs and the license service logs, then zips it. It removes
 * the working folder whether or not zipping succeeded. A failed copy from the local logs folder is
 * logged and skipped, while a failed server log copy aborts with a localized InvException.
 */
using System;
using System.Text;
using Dravelin.Shared;
using Dravelin.Shared.Utils;
using System.IO;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Galactica.Client.Gui;
using ICSharpCode.SharpZipLib.Zip;

namespace Dravelin.Galactica.Client.Utils
{
    class LogsManager
    {
        public static readonly string LogsFolderFullPath = Path.Combine(InvApplication.LocalApplicationDataPath, "logs");

        /// <summary>
        /// Serializes copies of the local logs folder between threads of this process.
        /// </summary>
        private static readonly object LogsLock = new object();

        /// <summary>
        /// Mirrors each immediate subfolder of the local logs folder into tempPath, copying only
        /// its top-level files and overwriting files of the same name. Files lying directly in the
        /// logs folder are not copied. An I/O error while creating a subfolder skips that
        /// subfolder, and a failed file copy skips only that file.
        /// </summary>
        private static void CopyOldLocalLogsToTemp(string tempPath)
        {
            lock (LogsLock)
            {
                if (!Directory.Exists(LogsFolderFullPath))
                {
                    Directory.CreateDirectory(LogsFolderFullPath);
                }
                foreach (var childDir in Directory.GetDirectories(LogsFolderFullPath))
                {
                    string childDirName = childDir.Substring(childDir.LastIndexOf('\\') + 1);
                    string newChildDirPath = Path.Combine(tempPath, childDirName);
                    try
                    {
                        Directory.CreateDirectory(newChildDirPath);

                        foreach (var logFile in Directory.GetFiles(childDir))
                        {
                            try
                            {
                                File.Copy(logFile, Path.Combine(newChildDirPath, Path.GetFileName(logFile)), true);
                            }
                            catch (IOException ioe)
                            {
                                Log.Error(ioe);
                            }
                            catch (UnauthorizedAccessException uae)
                            {
                                Log.Error(uae);
                            }
                        }
                    }
                    catch (IOException ioe)
                    {
                        Log.Error(ioe);
                    }
                }
            }
        }

        /// <summary>
        /// Copies each listed file into tempPath under its own file name and keeps its original
        /// creation, access and write times. The first I/O or access error is logged and rethrown
        /// as a localized InvException, so later files in the array are not copied.
        /// </summary>
        private static void CopyServerLogsToTemp(string tempPath, string[] logs)
        {
            foreach (string log in logs)
            {
                try
                {
                    DateTime creationTime = File.GetCreationTime(log);
                    DateTime lastAccessTime = File.GetLastAccessTime(log);
                    DateTime lastModification = File.GetLastWriteTime(log);

                    // FileShare.ReadWrite lets the file be read while another writer still has it
                    // open for writing.
                    using (StreamReader reader = new StreamReader(File.Open(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        string newLogFileName = Path.Combine(tempPath, Path.GetFileName(log));
                        using (StreamWriter writer = File.CreateText(newLogFileName))
                        {
                            writer.Write(reader.ReadToEnd());
                        }

                        // Timestamps are set after the writer is disposed, since writing would
                        // otherwise move the last write time to the present.
                        File.SetCreationTime(newLogFileName, creationTime);
                        File.SetLastAccessTime(newLogFileName, lastAccessTime);
                        File.SetLastWriteTime(newLogFileName, lastModification);
                    }
                }
                catch (IOException ioe)
                {
                    Log.Error(ioe);
                    throw new InvException(Translator.GetString("ME_ClientLogMovingFailed"), ioe);
                }
                catch (UnauthorizedAccessException uae)
                {
                    Log.Error(uae);
                    throw new InvException(Translator.GetString("ME_ClientLogMovingFailed"), uae);
                }
            }
        }

        internal static string PrepareLogsToSend()
        {
            // The folder name ends in the current local time as yyyyMMddHHmmss, so two calls
            // within the same second share a folder and zip path.
            string dirPath = Path.Combine(Path.GetTempPath(), string.Format("vOptimizerLog_{0}", DateTime.Now.ToString("yyyyMMddHHmmss")));
            string zipPath = dirPath + ".zip";
            try
            {
                Directory.CreateDirectory(dirPath);

                CopyOldLocalLogsToTemp(dirPath);
                CopyClientLogToTemp(dirPath);
                // Only files lying directly in the folder are counted. If files exist only in the
                // subfolders copied from the local logs, no zip is made and an empty string is
                // returned.
                if (Directory.GetFiles(dirPath).Length > 0)
                {
                    FastZip fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip();
                    fastZip.CreateZip(zipPath, dirPath, true, null);
                }
            }
            catch (IOException ioe)
            {
                Log.Error(ioe);
                throw new InvException(Translator.GetString("ME_LogsZippingFailed"), ioe);
            }
            catch (UnauthorizedAccessException uae)
            {
                Log.Error(uae);
                throw new InvException(Translator.GetString("ME_LogsZippingFailed"), uae);
            }
            finally
            {
                // An I/O failure while deleting the working folder is ignored, so it cannot hide
                // the outcome of the zipping.
                try
                {
                    if (Directory.Exists(dirPath))
                    {
                        Directory.Delete(dirPath, true);
                    }
                }
                catch (IOException)
                {

                }
            }
            // An empty string means no zip was produced; otherwise the zip's path.
            string result = string.Empty;
            if (File.Exists(zipPath))
            {
                result = zipPath;
            }
            return result;
        }

        /// <summary>
        /// Copies the client log file and the server's own log, then every file in each per-machine
        /// folder under the server's logs directory, then the license service logs, all flat into
        /// path. If getting the server's log path throws, the main form's standard handler gets the
        /// exception and nothing is copied.
        /// </summary>
        private static void CopyClientLogToTemp(string path)
        {
            string[] allMasterLogs;
            string registryPath;
            try
            {
                allMasterLogs = new string[] { Log.File, RemotingHelper.Instance().Server.LogPath };

            }
            catch (Exception ex)
            {
                MainForm.Instance().HandleStandardException(ex);
                return;
            }
            CopyServerLogsToTemp(path, allMasterLogs);
            registryPath = RemotingHelper.Instance().Server.GetLogsDirectory();
            // A missing logs directory ends the gathering here, so the license service logs are
            // not searched for either.
            if (!Directory.Exists(registryPath))
            {
                return;
            }
            //look with in the server's machines
            var servers = Directory.GetDirectories(registryPath);
            foreach (var server in servers)
            {
                CopyServerLogsToTemp(path, Directory.GetFiles(server));
            }

            //now search for license service logs
            string licenseLogsDir = "nvirtus";
            int index = registryPath.LastIndexOf(licenseLogsDir);
            if (index != -1)
            {
                // Cuts the path after the last "nvirtus" and appends logs\LicenseService. For
                // example, C:\Data\nvirtus\Server\logs gives C:\Data\nvirtus\logs\LicenseService.
                string licenseLogPath = Path.Combine(registryPath.Substring(0, index + licenseLogsDir.Length), @"logs\LicenseService");
                if (Directory.Exists(licenseLogPath))
                {
                    CopyServerLogsToTemp(path, Directory.GetFiles(licenseLogPath));
                }
                else
                {
                    Log.WarnFormat("Couldn't locate license service logs path {0}", licenseLogPath);
                }
            }
        }

        /// <summary>
        /// Deletes files whose extension is exactly ".log" in the directory and in its immediate
        /// child directories, and leaves deeper levels and other extensions alone. The directory
        /// must exist, since Directory.GetDirectories throws otherwise. Locked or protected files
        /// are skipped and listed, and the list is written to the log at info level.
        /// </summary>
        private static void CleanDirectory(string directory)
        {
            StringBuilder ResultingTxtMsg = new StringBuilder();


            // Clean child directories
            string[] childDirectories = Directory.GetDirectories(directory);
            foreach (string childDirectory in childDirectories)
            {
                string[] filesInDir = Directory.GetFiles(childDirectory);
                foreach (string file in filesInDir)
                {
                    try
                    {
                        if (Path.GetExtension(file) == ".log")
                        {
                            File.Delete(file);
                        }

                    }
                    catch (IOException)
                    {
                        ResultingTxtMsg.AppendLine(Translator.GetString("SupportForm_textResult_DeleteFaild"));
                        ResultingTxtMsg.AppendLine(file);
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        ResultingTxtMsg.AppendLine(Translator.GetString("SupportForm_textResult_DeleteFaild"));
                        ResultingTxtMsg.AppendLine(file);
                        continue;
                    }
                }
            }

            // Clean direcory from files in it
            string[] files = Directory.GetFiles(directory);
            foreach (string file in files)
            {
                try
                {
                    if (Path.GetExtension(file) == ".log")
                    {
                        File.Delete(file);
                    }
                }
                catch (IOException)
                {
                    ResultingTxtMsg.AppendLine(Translator.GetString("SupportForm_textResult_DeleteFaild"));
                    ResultingTxtMsg.AppendLine(file);
                    continue;
                }
                catch (UnauthorizedAccessException)
                {
                    ResultingTxtMsg.AppendLine(Translator.GetString("SupportForm_textResult_DeleteFaild"));
                    ResultingTxtMsg.AppendLine(file);
                    continue;
                }
            }

            Log.Info(ResultingTxtMsg.ToString());
        }

        /// <summary>
        /// Cleans the local logs folder and the folder holding the client log file, then returns
        /// the localized completion message even if some files could not be deleted.
        /// </summary>
        internal static string DeleteLogs()
        {
            //Clean master logs
            CleanDirectory(LogsFolderFullPath);

            //Clean server logs
            string logPath = Path.GetDirectoryName(Log.File);
            CleanDirectory(logPath);

            string resultingTxtMsg = Translator.GetString("SupportForm_textResult_CleaningComplete");
            
            return resultingTxtMsg;
        }
    }
}
