/*
 * Manages one project stored as a directory holding two XML files: the project file, with the
 * project's general data, its own virtual machines and its repository list, and the optimization
 * settings file. One constructor creates a fresh directory with default settings and writes it at
 * once; the other reads an existing directory through Reload. Machine and repository lists live in
 * memory, and most mutating methods rewrite the project file, or both files via Flush, right after
 * the change. Machines are addressed by VirtualMachineId: a RepositoryId of -1 selects the
 * project's own list, and any other value selects a repository's machine cache. Machine statistics
 * are kept under a Statistics folder inside the project directory.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Security.Cryptography;
using System.Collections;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Common;
using Dravelin.Galactica.Server.Common.Exceptions;

namespace Dravelin.Galactica.Server.Projects
{
    [Serializable]
    internal class Project : IProject, IServerObj
    {
    #region Data

        /// <summary>
        /// Set by the creating constructor or read from the General element on load; it is also the
        /// project part of every VirtualMachineId built here.
        /// </summary>
        private int id;
        private string name;
        /// <summary>
        /// For a new project this is the project root directory combined with the id, so id 42
        /// gives "&lt;root&gt;/42".
        /// </summary>
        private string projectRootPath;
        private string optimizationSettingsFilePath;
        private string projectSettingsFilePath;
        /// <summary>
        /// Persisted separately from the project file, in OptimizationSettings.xml, through its own
        /// SaveTo and LoadFrom.
        /// </summary>
        private OptimizationSettings settings = new OptimizationSettings();
        /// <summary>
        /// Only the project's own machines; machines reached through a repository are looked up in
        /// that repository's CacheMachines instead.
        /// </summary>
        private List<IVirtualMachine> machines = new List<IVirtualMachine>();
        private List<IRepository> repositories = new List<IRepository>();

        private static string OptimizationSettingsFileName = "OptimizationSettings.xml";
        private static string ProjectSettingsFileName = "ProjectSettings.xml";
        private static string ProjectReportsFolderName = "Statistics";
        private static string RepositoriesReportsFolderName = "Repositories";
        /// <summary>
        /// Element and attribute names shared by LoadProjectSettings and SaveProjectSettings;
        /// renaming one here stops existing project files from being read back.
        /// </summary>
        private static string RootSection = "Settings";
        private static string GeneralSection = "General";
        private static string VirtualMachinesSection = "VirtualMachines";
        private static string VirtualMachineSection = "Machine";
        private static string VirtualDiskSection = "VirtualDisk";
        private static string RepositoriesSection = "Repositories";
        private static string RepositorySection = "Repository";
        private static string PathAttribute = "path";
        private static string NameAttribute = "name";
        private static string IdAttribute = "id";
        private static string WarningsAttribute = "warnings";

    #endregion

    #region Constructors

        /// <summary>
        /// Creates a brand new project and writes it to disk before returning; it fails if a folder
        /// for this id already exists, so an existing project is never overwritten.
        /// </summary>
        internal Project(int id, string name)
        {
            this.id = id;
            this.name = name;
            projectRootPath = Path.Combine(GalacticaServer.ProjectRootDirectory, id.ToString());

            if (Directory.Exists(projectRootPath))
            {
                Log.ErrorFormat(
                    "Couldn't create project with id {0} and name {1}: directory {2} already exists in the projects root folder",
                    id, name, projectRootPath
                );
                throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectDirectoryExists);
            }

            projectSettingsFilePath = Path.Combine(projectRootPath, ProjectSettingsFileName);
            optimizationSettingsFilePath = Path.Combine(projectRootPath, OptimizationSettingsFileName);

            // Flush creates the directory and writes both files, so the project is complete on
            // disk as soon as construction succeeds.
            settings.SetDefault();
            Flush();
        }

        /// <summary>
        /// Opens an existing project folder; id and name are not passed in but are taken from the
        /// General element of the project file.
        /// </summary>
        internal Project(string projectRootPath)
        {
            this.projectRootPath = projectRootPath;

            if (!Directory.Exists(projectRootPath))
            {
                Log.ErrorFormat(
                    "Couldn't create project from {0}: the directory doesn't exist",
                    projectRootPath
                );
                throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectDirectoryDoesntExist);
            }

            projectSettingsFilePath = Path.Combine(projectRootPath, ProjectSettingsFileName);
            optimizationSettingsFilePath = Path.Combine(projectRootPath, OptimizationSettingsFileName);

            // Reload must run after both file paths are set, since it reads from them.
            Reload();
        }

    #endregion

    #region Accessors

        public int ID
        {
            get
            {
                return id;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // Only the project file is rewritten here; the optimization settings file is left
                // untouched.
                name = value;
                SaveProjectSettings();
            }
        }

        internal string RootPath
        {
            get
            {
                return projectRootPath;
            }
        }

        internal string OptimizationSettingsFilePath
        {
            get
            {
                return optimizationSettingsFilePath;
            }
        }

        public IOptimizationSettings Settings
        {
            get
            {
                return settings;
            }
            set
            {
                // Only an OptimizationSettings instance is kept; any other value stores null.
                settings = value as OptimizationSettings;
            }
        }

    #endregion

    #region Persistence

        /// <summary>
        /// Writes the project file first and the optimization settings second, recreating the
        /// directory if it was removed in the meantime.
        /// </summary>
        public void Flush()
        {
            if (!Directory.Exists(projectRootPath))
            {
                Directory.CreateDirectory(projectRootPath);
            }

            SaveProjectSettings();
            settings.SaveTo(optimizationSettingsFilePath);
        }

        /// <summary>
        /// Reads the project file, replacing the machine and repository lists, and then the
        /// optimization settings.
        /// </summary>
        public void Reload()
        {
            LoadProjectSettings();
            settings.LoadFrom(optimizationSettingsFilePath);
        }

        public void RemoveProjectDirectory()
        {
            if (Directory.Exists(projectRootPath))
            {
                // Deletes the whole tree, including statistics; a missing directory is not an
                // error.
                Directory.Delete(projectRootPath, true);
            }
        }

    #endregion

    #region Utility Methods

        /// <summary>
        /// Loads project settings from the project settings file
        /// </summary>
        private void LoadProjectSettings()
        {
            // A missing project file is reported with the same code as a missing project
            // directory.
            if (!File.Exists(projectSettingsFilePath))
            {
                Log.ErrorFormat(
                    "Couldn't load project settings: {0} doesn't exist",
                    projectSettingsFilePath
                );
                throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectDirectoryDoesntExist);
            }

            // Lists are emptied first so a reload does not duplicate entries; if parsing then
            // fails, they hold only what was read before the error.
            machines.Clear();
            repositories.Clear();

            // Skipping comments and whitespace means every node the loop sees is an element start
            // or end, which the Name checks below rely on.
            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
            xmlReaderSettings.IgnoreComments = true;
            xmlReaderSettings.IgnoreWhitespace = true;

            XmlReader xmlReader = XmlReader.Create(projectSettingsFilePath, xmlReaderSettings);

            try
            {
                string machineName = "";
                string machineConfigPath = "";
                string machineID = "";
                string machineWarnings = "";
                System.Collections.ArrayList virtualDisks = null;
                int machineWarningsVal = 0;

                while (xmlReader.Read())
                {
                    if (xmlReader.IsStartElement())
                    {
                        if (xmlReader.Name == GeneralSection)
                        {
                            name = xmlReader.GetAttribute(NameAttribute);
                            // A missing or non-numeric id attribute throws here and surfaces as
                            // ProjectSettingsLoadingFailed.
                            id = int.Parse(xmlReader.GetAttribute(IdAttribute));
                        }

                        // Machine attributes are captured at the start tag; the machine object
                        // itself is built either right away, for an empty element, or at the
                        // matching end tag, once its VirtualDisk children have been collected.
                        if (xmlReader.Name == VirtualMachineSection)
                        {
                            machineName = xmlReader.GetAttribute(NameAttribute);
                            machineConfigPath = xmlReader.GetAttribute(PathAttribute);
                            machineID = xmlReader.GetAttribute(IdAttribute);
                            machineWarnings = xmlReader.GetAttribute(WarningsAttribute);
                            // A fresh list per machine keeps one machine's disks from carrying
                            // over to the next.
                            virtualDisks = new System.Collections.ArrayList();
                            
                            try
                            {
                                // A missing or unparsable warnings attribute falls back to 0
                                // instead of failing the load.
                                machineWarningsVal = int.Parse(machineWarnings);
                            }
                            catch (Exception)
                            {
                                machineWarningsVal = 0;
                            }
                            
                            // A self-closing Machine element has no end tag to react to, so the
                            // machine must be built here.
                            if (xmlReader.IsEmptyElement)
                            {
                                IVirtualMachine machine;
                                // A machine with an empty id gets a new one, written at the next
                                // save.
                                if (machineID.Length == 0)
                                {
                                    // The generated id comes from the machines loaded so far; this
                                    // overload receives no disk list or warnings count.
                                    machine = new VirtualMachine(Utility.GenerateId(machines.GetEnumerator()), machineName, machineConfigPath);

                                }
                                else
                                {
                                    machine = new VirtualMachine(int.Parse(machineID), machineName, machineConfigPath, virtualDisks, machineWarningsVal);
                                }

                                machines.Add(machine);
                                // Must follow the Add, because the history update looks the
                                // machine up by id and throws InvalidVmId if it is not yet in the
                                // list.
                                UpdateOptimizationStatisticsHistory(new VirtualMachineId(id, machine.ID));
                            }
                        }
                        else if(xmlReader.Name == VirtualDiskSection)
                        {
                            // Disks are appended to the current machine's list; an empty path
                            // attribute is skipped.
                            string virtualDiskPath = xmlReader.GetAttribute(PathAttribute);
                            if (virtualDiskPath.Length > 0)
                            {
                                virtualDisks.Add(virtualDiskPath);
                            }
                        }
                        else if (xmlReader.Name == RepositorySection)
                        {
                            // Repositories are rebuilt from id and folder path only.
                            int repositoryId = int.Parse(xmlReader.GetAttribute(IdAttribute));
                            string folderPath = xmlReader.GetAttribute(PathAttribute);

                            IRepository repository = new Repository(repositoryId, folderPath);

                            repositories.Add(repository);
                        }
                    }
                    else if ((xmlReader.Name == VirtualMachineSection) && (machineConfigPath.Length > 0))
                    {
                        IVirtualMachine machine;
                        
                        if (machineID.Length == 0)
                        {
                            machine = new VirtualMachine(Utility.GenerateId(machines.GetEnumerator()), machineName, machineConfigPath);

                        }
                        else
                        {
                            machine = new VirtualMachine(int.Parse(machineID), machineName, machineConfigPath, virtualDisks, machineWarningsVal);
                        }

                        machines.Add(machine);
                        UpdateOptimizationStatisticsHistory(new VirtualMachineId(id, machine.ID));
                    }
                }
            }

            catch (Exception e)
            {
                Log.ErrorFormat("Error while loading project settings. {0}", e.Message);
                throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectSettingsLoadingFailed);
            }
            finally
            {
                // Closing in finally releases the file even when loading fails.
                xmlReader.Close();
            }
        }
    
        /// <summary>
        /// Rewrites the whole project file from the in-memory id, name, machines and repositories;
        /// the layout written here is exactly what LoadProjectSettings expects.
        /// </summary>
        private void SaveProjectSettings()
        {
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Indent = true;
            xmlWriterSettings.IndentChars = "    ";

            // XmlWriter.Create replaces any existing file, so the previous contents are lost even
            // if writing fails midway.
            XmlWriter xmlWriter = XmlWriter.Create(projectSettingsFilePath, xmlWriterSettings);

            try
            {
                xmlWriter.WriteStartElement(RootSection);

                // General

                xmlWriter.WriteStartElement(GeneralSection);
                // General is written before the machines so that on load id is already set when
                // each machine's history is refreshed.
                xmlWriter.WriteAttributeString(IdAttribute, id.ToString());
                xmlWriter.WriteAttributeString(NameAttribute, name);
                xmlWriter.WriteEndElement();

                // Virtual Machines

                xmlWriter.WriteStartElement(VirtualMachinesSection);
                foreach (IVirtualMachine machine in machines)
                {
                    xmlWriter.WriteStartElement(VirtualMachineSection);
                    xmlWriter.WriteAttributeString(NameAttribute, machine.Name);
                    xmlWriter.WriteAttributeString(PathAttribute, machine.ConfigFilePath);
                    xmlWriter.WriteAttributeString(IdAttribute, machine.ID.ToString());
                    xmlWriter.WriteAttributeString(WarningsAttribute, machine.Warnings.ToString());

                    foreach (string virtualDiskPath in machine.VirtualDisks)
                    {
                        xmlWriter.WriteStartElement(VirtualDiskSection);
                        xmlWriter.WriteAttributeString(PathAttribute, virtualDiskPath);
                        xmlWriter.WriteEndElement();
                    }

                    // A machine with no disks is closed as a self-closing element, which is the
                    // case the loader handles through IsEmptyElement.
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                // Repository

                xmlWriter.WriteStartElement(RepositoriesSection);
                foreach (IRepository repository in repositories)
                {
                    xmlWriter.WriteStartElement(RepositorySection);
                    xmlWriter.WriteAttributeString(IdAttribute, repository.ID.ToString());
                    xmlWriter.WriteAttributeString(PathAttribute, repository.FolderPath);

                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();

                xmlWriter.WriteEndElement();
            }
            catch (Exception e)
            {
                Log.ErrorFormat("Error while saving project settings. {0}", e.Message);
                // Write errors are logged and rethrown as ProjectSettingsSavingFailed.
                throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectSettingsSavingFailed);
            }
            finally
            {
                // Close flushes the buffered output to the file.
                xmlWriter.Close();
            }

        }

    #endregion

    #region Basic Operations

        public int MachineCount()
        {
            return machines.Count;
        }

        /// <summary>
        /// Get virtual machine by identifier. Returns null if not found.
        /// </summary>
        public IVirtualMachine GetMachine(int id)
        {
            // Searches the project's own machines only; repository caches are not consulted, and
            // the first match wins.
            foreach (IVirtualMachine  machine in machines)
            {
                if (machine.ID == id)
                    return machine;
            }
            return null;
        }

        public int RepositoryCount()
        {
            return repositories.Count;
        }

        /// <summary>
        /// Get repository by identifier. Returns null if not found.
        /// </summary>
        public IRepository GetRepository(int id)
        {
            // Linear search; the first repository with a matching id is returned.
            foreach (IRepository repository in repositories)
            {
                if (repository.ID == id)
                    return repository;
            }
            return null;
        }

        /// <summary>
        /// Return VM. Return null if not found.
        /// </summary>
        /// <param name="id">Virtual machine ID.</param>
        public IVirtualMachine GetMachine(VirtualMachineId id)
        {
            IVirtualMachine machine = null;

            // A RepositoryId of -1 means the machine belongs to the project itself; any other
            // value means it is cached by that repository.
            if (id.RepositoryId != -1)
            {
                // A missing repository, or one that is not a Repository, gives null instead of
                // throwing.
                Repository repostitory = GetRepository(id.RepositoryId) as Repository;
                if (repostitory == null)
                    return null;
                List<IVirtualMachine> repositoryMachines = repostitory.CacheMachines;

                foreach (IVirtualMachine loMachine in repositoryMachines)
                {
                    if (loMachine.ID == id.MachineId)
                    {
                        machine = loMachine;
                        break;
                    }
                }
            }
            else
            {
                foreach (IVirtualMachine loMachine in machines)
                {
                    if ( loMachine.ID == id.MachineId )
                    {
                        machine = loMachine;
                        break;
                    }
                }
            }
            return machine;
        }

        /// <summary>
        /// Returns the live list; changes made through it are not written until a later save.
        /// </summary>
        public List<IVirtualMachine> Machines
        {
            get
            {
                return machines;
            }
        }

        /// <summary>
        /// Adds a machine unless one with the same config file is already in this project.
        /// </summary>
        internal void AddMachine(IVirtualMachine machine)
        {
            // Duplicates are detected by config file path with an ordinal, case-sensitive string
            // compare, not by machine id.
            foreach(IVirtualMachine existing in machines)
            {
                if (existing.ConfigFilePath == machine.ConfigFilePath)
                {
                    Log.ErrorFormat("A virtual machine with the same config file {0} already exists in this project", machine.ConfigFilePath);
                    throw new GalacticaFunctionalException(FunctionalErrorCode.ProjectContainsVmWithSuchId);
                }
            }

            ((VirtualMachine)machine).CheckMachineSettings();

            // Added only after the settings check returns normally, so a machine that fails the
            // check never enters the list.
            machines.Add(machine);
            // Only the project file is written; optimization settings are unchanged.
            SaveProjectSettings();
        }

        internal void UpdateMachine(IVirtualMachine machine)
        {
            // Replaces the first machine with the same id; if none matches, nothing is replaced or
            // saved.
            for (int i = machines.Count, j = 0; j < i; ++j)
            {
               if (machines[j].ID == machine.ID)
               {
                   machines[j] = machine;

                    // Flush writes both files, unlike AddMachine, which writes only the project
                    // file.
                    Flush();

                    break;
               }
            }
        }

        /// <summary>
        /// Does nothing when the id matches no machine.
        /// </summary>
        internal void RemoveMachine(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);

            if (machine != null)
            {
                // The reports path is taken while the machine is still findable, since
                // GetMachineReportsPath throws InvalidVmId once it is gone.
                string machineReportsPath = GetMachineReportsPath(id);
                if (Directory.Exists(machineReportsPath))
                {
                    Directory.Delete(machineReportsPath, true);
                }

                machines.Remove(machine);

                Flush();
            }
        }

        /// <summary>
        /// Only the list entry is removed; the repository's report folders stay on disk.
        /// </summary>
        internal void RemoveRepository(int repositoryId)
        {
            IRepository repository = GetRepository(repositoryId);

            if (repository != null)
            {
                repositories.Remove(repository);

                Flush();
            }
        }

        /// <summary>
        /// Unlike RemoveMachine, an unknown id is an error here.
        /// </summary>
        internal void InvalidateMachine(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            ((VirtualMachine)machine).InvalidateSettings();

            // The project file is rewritten after the machine re-checks its settings.
            SaveProjectSettings();
        }

        /// <summary>
        /// Reloads the optimization settings from disk before the machines re-check their settings;
        /// nothing is saved afterwards.
        /// </summary>
        internal void InvalidateMachines()
        {
            //load actual settings from optimization settings file
            settings.LoadFrom(optimizationSettingsFilePath);
            // Each element is cast to VirtualMachine by the foreach.
            foreach (VirtualMachine machine in machines)
            {
                try
                {
                    // Errors are swallowed per machine so that one failing machine does not stop
                    // the others.
                    machine.InvalidateSettings();
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Optimization History

        /// <summary>
        /// Builds the statistics folder of a machine. A local machine 5 gives
        /// "&lt;root&gt;/Statistics/5"; a machine in repository 3 gives
        /// "&lt;root&gt;/Statistics/Repositories/3/&lt;digits&gt;", where the digits come from an
        /// MD5 hash of its config path, so the folder depends on the path rather than on the cache
        /// id.
        /// </summary>
        internal string GetMachineReportsPath(VirtualMachineId id)
        {
            VirtualMachine machine = GetMachine(id) as VirtualMachine;

            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            string machineReportsPath;
            machineReportsPath = Path.Combine(RootPath, ProjectReportsFolderName);

            if (id.RepositoryId != -1)
            {
                machineReportsPath = Path.Combine(machineReportsPath, RepositoriesReportsFolderName);
                machineReportsPath = Path.Combine(machineReportsPath, id.RepositoryId.ToString());

                ASCIIEncoding ASCII = new ASCIIEncoding();
                // The config path is encoded as ASCII before hashing.
                byte[] Key = ASCII.GetBytes(machine.ConfigFilePath);

                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] hash = md5.ComputeHash(Key);

                StringBuilder md5PathBuilder = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Each hash byte is appended as its decimal value with no padding or
                    // separator, so bytes 7 and 12 give "712".
                    md5PathBuilder.Append(Convert.ToString(b));
                }

                machineReportsPath = Path.Combine(machineReportsPath, md5PathBuilder.ToString());
            }
            else
            {
                machineReportsPath = Path.Combine(machineReportsPath, id.MachineId.ToString());
            }

            return machineReportsPath;
        }

        public System.Collections.Generic.List<OptimizationResult> GetOptimizationHistory(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            // Returns the machine's own history list, not a copy made here.
            return ((VirtualMachine)machine).OptimizationHistory;
        }

        public IOptimizationStatistics GetOptimizationStatistics(VirtualMachineId id, DateTime dateTime)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }
            
            return ((VirtualMachine)machine).GetOptimizationStatistics(dateTime);
        }

        public List<IOptimizationStatistics> GetOptimizationStatistics(VirtualMachineId id, DateTime beginDate, DateTime endDate)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            // For repository machines the history is first reread from their reports folder;
            // project machines use the history already in memory.
            if (id.RepositoryId != -1)
            {
                ((VirtualMachine)machine).InvalidateOptimizationHistory(GetMachineReportsPath(id));
            }

            return ((VirtualMachine)machine).GetOptimizationStatistics(beginDate, endDate);
        }

        public IOptimizationStatistics GetLastOptimizationStatistics(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            // The same refresh as the range query, applied before taking the latest entry.
            if (id.RepositoryId != -1)
            {
                ((VirtualMachine)machine).InvalidateOptimizationHistory(GetMachineReportsPath(id));
            }

            return ((VirtualMachine)machine).GetLastOptimizationStatistics();
        }

        public IOptimizationStatistics GetLastSessionOptimizationStatistics(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            // No refresh happens here, even for repository machines.
            return ((VirtualMachine)machine).GetLastSessionOptimizationStatistics();
        }

        /// <summary>
        /// Makes the machine reread its history from its reports folder; also called for each
        /// machine during load.
        /// </summary>
        public void UpdateOptimizationStatisticsHistory(VirtualMachineId id)
        {
            IVirtualMachine machine = GetMachine(id);
            if (machine == null)
            {
                Log.Error("Couldn't find a virtual machine with the specified ID");
                throw new GalacticaFunctionalException(FunctionalErrorCode.InvalidVmId);
            }

            ((VirtualMachine)machine).InvalidateOptimizationHistory(GetMachineReportsPath(id));
        }

        #endregion

        #region Virtual Machine Repository

        public List<IRepository> Repositories
        {
            get
            {
                return repositories;
            }
        }

        /// <summary>
        /// The repository is added in memory only and reaches the project file at the next save.
        /// </summary>
        internal void AddRepository(IRepository repository)
        {
            repositories.Add(repository);
        }

        /// <summary>
        /// Explicit IServerObj implementation returning the same id as the public ID property.
        /// </summary>
        int IServerObj.ID
        {
            get
            {
                return id;
            }
        }

        /// <summary>
        /// "&lt;root&gt;/Statistics/Repositories", the parent of each repository's report folder.
        /// </summary>
        public string RepositoriesReportsPath
        {
            get
            {
                string machineReportsPath;
                machineReportsPath = Path.Combine(RootPath, ProjectReportsFolderName);
                machineReportsPath = Path.Combine(machineReportsPath, RepositoriesReportsFolderName);

                return machineReportsPath;
            }
        }

        /// <summary>
        /// Deletes report folders under one repository that belong to no machine currently in its
        /// cache; report folders for cached machines are kept.
        /// </summary>
        public void SynchronizeRepositoryReports(int repositoryId)
        {
            Repository repository = GetRepository(repositoryId) as Repository;

            if (repository == null)
            {
                Log.ErrorFormat("Repository with id {0} does not found.", repositoryId);
                // A missing repository is only logged; callers get no error.
                return;
            }

            try
            {
                //Получаем пути к папкам со статистикой
                string machineReportsPath;
                machineReportsPath = RepositoriesReportsPath;
                machineReportsPath = Path.Combine(machineReportsPath, repositoryId.ToString());

                //Получили список папок
                string[] reportDirectories = Directory.GetDirectories(machineReportsPath);

                // Copied into a list so cached machines' folders can be struck off one by one.
                List<String> notCachedList = new List<string>(reportDirectories);

                //Проходим по всем виртуалкам в кеше, ищем для них папки
                //В отчётах папок больше, т.к. кэш ограничен, плюс не все папки могли удалиться

                foreach (IVirtualMachine vm in repository.CacheMachines)
                {
                    // Built the same way as the folder names returned by GetDirectories, so the
                    // exact string Remove below matches.
                    string vmReportPath = GetMachineReportsPath(new VirtualMachineId(this.ID, repositoryId, vm.ID));

                    // Если файл зарегистрирован в кэше, то удаляем из списка не кэшированных виртуалок.
                    // В итоге в notCachedList будут только те машины, для которых отчета в кэше НЕ существует.
                    notCachedList.Remove(vmReportPath);
                }

                // Проходим по всем машинам, которые не в кэше, и если для них существует отчёт,
                // то удаляем его.

                foreach (String pathNotCachedVmReport in notCachedList)
                {
                    // Recursive delete of each report folder left over in the list.
                    Directory.Delete(pathNotCachedVmReport, true);
                }
            }
            catch (Exception e)
            {
                // Errors, including a missing reports folder, are logged and not rethrown.
                Log.ErrorFormat("Couldn't synchronize machines reports for repository {0}. {1}", repository.FolderPath, e.Message);
            }
        }

        #endregion
    }
}
