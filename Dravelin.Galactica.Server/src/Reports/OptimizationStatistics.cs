/*
 * Holds the statistics of one optimization run as read from an XML file: start and end times,
 * overall result, job id, and for each virtual disk its sizes, volumes, operating systems and
 * result codes. LoadFrom walks the file node by node and builds a list of DiskInfo records, each
 * owning a VolumeInfo list and an OsInfo list. A volume points into its disk's OS list by index.
 * The IOptimizationStatistics getters read that list by disk, volume and OS index. Changing JobId
 * rewrites the whole file through Save, which writes only after a successful LoadFrom has recorded
 * the file's full path.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Server.Events;
using Dravelin.Galactica.Server.Common.Exceptions;
using Dravelin.Galactica.Server.Reports;

#endregion

namespace Dravelin.Galactica.Server.Reports
{
    /// <summary>
    /// The getters index straight into the lists and check no bounds, so an index out of range
    /// throws ArgumentOutOfRangeException from List&lt;T&gt;.
    /// </summary>
    [Serializable]
    internal class OptimizationStatistics: IOptimizationStatistics
    {
        /// <summary>
        /// path keeps only the file name, which FilePath exposes; fullPath keeps the full name that
        /// Save writes to and stays null until a load succeeds.
        /// </summary>
        private string path, fullPath;
        private CompletedProgressStatus result;

        public CompletedProgressStatus OptimizationResult
        {
            get
            {
                return result;
            }
        }

        public string FilePath
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// Until LoadFrom reaches the root element, the start and end times hold the construction
        /// time from their initializers.
        /// </summary>
        public DateTime OptimizationStartDateTime
        {
            get
            {
                return startDateTime;
            }
        }

        public DateTime OptimizationEndDateTime
        {
            get
            {
                return endDateTime;
            }
        }

        public int JobId
        {
            get
            {
                return jobId;
            }
            // The file is written again only when the value actually changes, so setting the same
            // id costs no disk access; Save logs its errors instead of throwing, so this setter
            // does not fail on I/O.
            set
            {
                if (jobId != value)
                {
                    jobId = value;
                    Save();
                }
            }
        }

        public int VirtualDiskCount
        {
            get
            {
                // Counts records after merging: a disk listed in both file sections is one record,
                // matched by path.
                return disks.Count;
            }
        }

        public string VirtualDiskPath(int index)
        {
            return disks[index].Path;
        }

        public long VirtualDiskInitialSize(int index)
        {
            return disks[index].InitialSize;
        }

        /// <summary>
        /// Sizes are stored as long after the file's number is truncated, so any fraction is lost.
        /// </summary>
        public long VirtualDiskResultSize(int index)
        {
            return disks[index].ResultSize;
        }

        /// <summary>
        /// Volumes and Systems are separate lists, so a disk may list more volumes than systems or
        /// the reverse.
        /// </summary>
        public int VirtualDiskVolumeCount(int index)
        {
            return disks[index].Volumes.Count;
        }

        public int VirtualDiskOsCount(int index)
        {
            return disks[index].Systems.Count;
        }
        
        public int VirtualDiskOptimizationResult(int index)
        {
            return disks[index].OptimizationResult;
        }

        public char VolumeLetter(int diskIndex, int volumeIndex)
        {
            return disks[diskIndex].Volumes[volumeIndex].Letter;
        }
        
        public int VolumeOsType(int diskIndex, int volumeIndex)
        {
            // OsIndex is a position in the disk's Systems list, set while loading; -1 means no OS
            // was recorded inside that volume, and UndefinedOsType (0) is returned for it.
            int systemIndex = disks[diskIndex].Volumes[volumeIndex].OsIndex;
            if (systemIndex != -1)
            {
                return disks[diskIndex].Systems[systemIndex].Type;
            }

            return UndefinedOsType;
        }

        public int OsType(int diskIndex, int osIndex)
        {
            // osIndex runs over the disk's Systems list, not over its volumes.
            return disks[diskIndex].Systems[osIndex].Type;
        }

        public char OsVolumeLetter(int diskIndex, int osIndex)
        {
            return disks[diskIndex].Systems[osIndex].VolumeLetter;
        }

        public int OsOptimizationResult(int diskIndex, int osIndex)
        {
            return disks[diskIndex].Systems[osIndex].OptimizationResult;
        }

        /// <summary>
        /// Replaces the in-memory model with the contents of the file. A missing file and any parse
        /// or read error both surface as StatisticsLoadingFailed. The file name is remembered only
        /// after a successful read, so later saves go to the file that was loaded; a failed read
        /// forgets it, so the partly read model is never saved.
        /// </summary>
        public void LoadFrom(string pathFile)
        {
            // This check comes before the list is cleared, so for a missing file the old model
            // stays in memory.
            if (!File.Exists(pathFile))
            {
                Log.ErrorFormat("Couldn't load optimization statistics: {0} doesn't exist", pathFile);
                throw new GalacticaFunctionalException(FunctionalErrorCode.StatisticsLoadingFailed);
            }

            // Old disks are dropped before reading; the header values are replaced only when the
            // root element is reached.
            disks.Clear();
            XmlReaderSettings settings = new XmlReaderSettings();
            // Skipping comments and whitespace means the non-start nodes that reach the final else
            // branches are end tags and nodes whose names match no section.
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            XmlReader reader = XmlReader.Create(pathFile, settings);
            try
            {
                // These hold the disk, volume and OS whose element is open. Each is set on its
                // start tag and cleared on the matching end tag, or at once for a self-closing
                // element.
                DiskInfo diskInfo = null;
                VolumeInfo volumeInfo = null;
                OsInfo osInfo = null;
                // True between the OptimizationResults start and end tags; it decides whether a
                // VirtualDisk or OS element is read for its result code or for sizes and volume
                // links.
                bool bOptimizationResult = false;

                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        // root section
                        if (reader.Name == StatisticsRootSectionName)
                        {
                            startDateTime = Convert.ToDateTime(reader.GetAttribute(StartDateAttributeName));
                            endDateTime = Convert.ToDateTime(reader.GetAttribute(EndDateAttributeName));
                            result = (CompletedProgressStatus)int.Parse(reader.GetAttribute(ResultAttributeName));
                            try
                            {
                                // A missing job attribute gives -1, and so does one that fails to
                                // convert; the inner catch keeps a bad job id from failing the
                                // whole load.
                                string jobIdValue = reader.GetAttribute(JobIdAttributeName);
                                jobId = jobIdValue != null ? Convert.ToInt32(jobIdValue) : -1;
                            }
                            catch (Exception)
                            {
                                jobId = -1;
                            }
                        }
                        else if (reader.Name == OptimizationResultsSectionName)
                        {
                            bOptimizationResult = true;
                        }
                        else if (reader.Name == VirtualDiskSectionName)
                        {
                            string diskPath = reader.GetAttribute(PathAttributeName);
                            bool bDiskInfoFound = true;
                            // Looking up by path lets the results section update the record built
                            // from the main section instead of creating a second one; two
                            // VirtualDisk elements with the same path yield one DiskInfo holding
                            // both the sizes and the result.
                            diskInfo = FindDiskInfo(diskPath);
                            if (diskInfo == null)
                            {
                                diskInfo = new DiskInfo();
                                diskInfo.Path = diskPath;
                                bDiskInfoFound = false;
                            }

                            // optimization section
                            if (bOptimizationResult)
                            {
                                // A missing or non-numeric result attribute throws here, and the
                                // outer catch turns that into StatisticsLoadingFailed.
                                diskInfo.OptimizationResult = int.Parse(reader.GetAttribute(ResultAttributeName));
                            }
                            else
                            {
                                // main section
                                double fileSize = double.Parse(reader.GetAttribute(InitialSizeAttributeName));
                                // Sizes are parsed as double and then truncated, so 1024.9 becomes
                                // 1024.
                                diskInfo.InitialSize = (long)fileSize;

                                fileSize = double.Parse(reader.GetAttribute(ResultSizeAttributeName));
                                diskInfo.ResultSize = (long)fileSize;
                            }

                            // XmlReader produces no end node for a self-closing element, so the
                            // element is finished here: a new record is added and the current disk
                            // is cleared.
                            if (reader.IsEmptyElement)
                            {
                                if (!bDiskInfoFound)
                                {
                                    disks.Add(diskInfo);
                                }
                                diskInfo = null;
                            }
                        }
                        else if (reader.Name == VolumeSectionName)
                        {
                            // Volume elements outside a VirtualDisk are ignored.
                            if (diskInfo != null)
                            {
                                string letter = reader.GetAttribute(LetterAttributeName);
                                bool bVolumeInfoFound = true;
								
                                // Only the first character of the letter is used; with an empty
                                // letter no VolumeInfo is made or added.
                                if (letter.Length > 0)
                                {
                                    volumeInfo = FindVolumeInfo(diskInfo, letter[0]);
                                    if (volumeInfo == null)
                                    {
                                        volumeInfo = new VolumeInfo();
                                        volumeInfo.Letter = letter[0];
                                        bVolumeInfoFound = false;
                                    }
                                }

                                if (reader.IsEmptyElement)
                                {
                                    if (!bVolumeInfoFound && letter.Length > 0)
                                    {
                                        diskInfo.Volumes.Add(volumeInfo);
                                    }
                                    volumeInfo = null;
                                }
                            }
                        }
                        else if (reader.Name == OsSectionName && diskInfo != null)
                        {
                            // The type attribute is required; if it is missing or not a number,
                            // the load fails with StatisticsLoadingFailed.
                            int type = int.Parse(reader.GetAttribute(TypeAttributeName));
                            char volumeLetter;
                            // Inside a Volume element the OS takes that volume's letter;
                            // otherwise, as in the results section, it takes the volume attribute,
                            // or a blank if that is empty.
                            if (volumeInfo != null)
                            {
                                volumeLetter = volumeInfo.Letter;
                            }
                            else
                            {
                                string volume = reader.GetAttribute(VolumeAttributeName);
                                volumeLetter = volume.Length > 0 ? volume[0] : ' ';
                            }
                            bool bOsInfoFound = true;
                            // An OS is identified by type together with volume letter, so a
                            // results entry lands on the record made from the main section.
                            osInfo = FindOsInfo(diskInfo, type, volumeLetter);
                            if (osInfo == null)
                            {
                                osInfo = new OsInfo();
                                osInfo.Type = type;
                                osInfo.VolumeLetter = volumeLetter;
                                bOsInfoFound = false;
                            }

                            // Optimization results section
                            if (bOptimizationResult)
                            {
                                osInfo.OptimizationResult = int.Parse(reader.GetAttribute(ResultAttributeName));
                            }
                            else if (volumeInfo != null)
                            {
                                // Records where the OS sits in Systems: an existing record's
                                // index, or Count for a new one, because the new one is appended
                                // next. With two systems already listed, a new OS gets OsIndex 2
                                // and becomes Systems[2]. If a volume holds several OS elements,
                                // the last one's index is kept.
                                volumeInfo.OsIndex = bOsInfoFound ? diskInfo.Systems.IndexOf(osInfo) : diskInfo.Systems.Count;
                            }

                            if (reader.IsEmptyElement)
                            {
                                if (!bOsInfoFound)
                                {
                                    diskInfo.Systems.Add(osInfo);
                                }
                                osInfo = null;
                            }
                        }
                    }
                    else if (reader.Name == OptimizationResultsSectionName)
                    {
                        // End tags are matched by name; only start tags come in through the branch
                        // above.
                        bOptimizationResult = false;
                    }
                    // virtual disk section
                    else if (reader.Name == VirtualDiskSectionName)
                    {
                        // Contains keeps a disk that was found by path earlier in the file from
                        // being added twice; the same holds for volumes and systems below.
                        if (diskInfo != null && !disks.Contains(diskInfo))
                        {
                            disks.Add(diskInfo);
                        }
                        diskInfo = null;
                    }
                    // volume section
                    else if (reader.Name == VolumeSectionName)
                    {
                        if (diskInfo != null && volumeInfo != null && !diskInfo.Volumes.Contains(volumeInfo))
                        {
                            diskInfo.Volumes.Add(volumeInfo);
                        }
                        volumeInfo = null;
                    }
                    // OS section
                    else if (reader.Name == OsSectionName)
                    {
                        if (diskInfo != null && osInfo != null && !diskInfo.Systems.Contains(osInfo))
                        {
                            diskInfo.Systems.Add(osInfo);
                        }
                        osInfo = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller gets only the error code; the original exception's message appears
                // only in the log.
                Log.ErrorFormat("Error while loading optimization statistics. {0}", ex.Message);
                fullPath = null;
                throw new GalacticaFunctionalException(FunctionalErrorCode.StatisticsLoadingFailed);
            }
            finally
            {
                // Closing in finally releases the file whether the read succeeded or failed.
                reader.Close();
            }

            path = Path.GetFileName(pathFile);
            fullPath = pathFile;
        }

        private void Save()
        {
            // fullPath is set only by a successful LoadFrom, so before one nothing is written.
            if (string.IsNullOrEmpty(fullPath))
            {
                // Before any successful load there is no target file, so nothing is written.
                return;
            }

            // Rewrites the file from the in-memory model: a VirtualMachineInfo section with sizes
            // and volumes, then an OptimizationResults section with result codes, which is the
            // layout LoadFrom reads.
            try
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "    ";
                XmlWriter writer = XmlWriter.Create(fullPath, settings);
                // root section
                writer.WriteStartElement(StatisticsRootSectionName);
                // Times are written with a fixed pattern and read back by Convert.ToDateTime in
                // LoadFrom.
                writer.WriteAttributeString(StartDateAttributeName, startDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                writer.WriteAttributeString(EndDateAttributeName, endDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                writer.WriteAttributeString(ResultAttributeName, ((int)result).ToString());
                writer.WriteAttributeString(JobIdAttributeName, jobId.ToString());
                
                // main section
                writer.WriteStartElement(MachineInfoSectionName);
                foreach (DiskInfo diskInfo in disks)
                {
                    writer.WriteStartElement(VirtualDiskSectionName);
                    writer.WriteAttributeString(PathAttributeName, diskInfo.Path);
                    writer.WriteAttributeString(InitialSizeAttributeName, diskInfo.InitialSize.ToString());
                    writer.WriteAttributeString(ResultSizeAttributeName, diskInfo.ResultSize.ToString());
                    
                    foreach (VolumeInfo volumeInfo in diskInfo.Volumes)
                    {
                        writer.WriteStartElement(VolumeSectionName);
                        writer.WriteAttributeString(LetterAttributeName, volumeInfo.Letter.ToString());

                        // Under a volume, only the OS entries carrying its letter are written, and
                        // only with their type; an OS whose letter matches no volume appears only
                        // in the results section.
                        foreach (OsInfo osInfo in diskInfo.Systems)
                        {
                            if (osInfo.VolumeLetter == volumeInfo.Letter)
                            {
                                writer.WriteStartElement(OsSectionName);
                                writer.WriteAttributeString(TypeAttributeName, osInfo.Type.ToString());
                                writer.WriteEndElement();
                            }
                        }
                        writer.WriteEndElement();
                    }
                    

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                // Optimization results section
                writer.WriteStartElement(OptimizationResultsSectionName);
                foreach (DiskInfo diskInfo in disks)
                {
                    writer.WriteStartElement(VirtualDiskSectionName);
                    writer.WriteAttributeString(PathAttributeName, diskInfo.Path);
                    writer.WriteAttributeString(ResultAttributeName, diskInfo.OptimizationResult.ToString());

                    // Here every OS is written with its volume letter and result, so LoadFrom can
                    // match it to its record by type and letter.
                    foreach (OsInfo osInfo in diskInfo.Systems)
                    {
                        writer.WriteStartElement(OsSectionName);
                        writer.WriteAttributeString(TypeAttributeName, osInfo.Type.ToString());
                        writer.WriteAttributeString(VolumeAttributeName, osInfo.VolumeLetter.ToString());
                        writer.WriteAttributeString(ResultAttributeName, osInfo.OptimizationResult.ToString());
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();

                writer.Flush();
                writer.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers such as the JobId setter never see a
                // failed write.
                Log.ErrorFormat("Couldn't update statistics file {0}. {1}", fullPath, ex.Message);
            }
        }

        /// <summary>
        /// Linear search with ordinal, case-sensitive path equality; the first match wins.
        /// </summary>
        private DiskInfo FindDiskInfo(string pathFile)
        {
            foreach (DiskInfo diskInfo in disks)
            {
                if (diskInfo.Path == pathFile)
                {
                    return diskInfo;
                }
            }
            return null;
        }

        private VolumeInfo FindVolumeInfo(DiskInfo diskInfo, char letter)
        {
            foreach (VolumeInfo volumeInfo in diskInfo.Volumes)
            {
                if (volumeInfo.Letter == letter)
                {
                    return volumeInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// An OS matches only when both its type and its letter are equal.
        /// </summary>
        private OsInfo FindOsInfo(DiskInfo diskInfo, int type, char volumeLetter)
        {
            foreach (OsInfo osInfo in diskInfo.Systems)
            {
                if (osInfo.Type == type && osInfo.VolumeLetter == volumeLetter)
                {
                    return osInfo;
                }
            }
            return null;
        }

        [Serializable]
        class VolumeInfo
        {
            /// <summary>
            /// A blank character stands for no letter.
            /// </summary>
            public char Letter = ' ';
            /// <summary>
            /// -1 means no OS is recorded in this volume; any other value indexes the owning disk's
            /// Systems list.
            /// </summary>
            public int OsIndex = -1;
        }

        [Serializable]
        class OsInfo
        {
            /// <summary>
            /// A record starts with the undefined type until the file supplies one.
            /// </summary>
            public int Type = OptimizationStatistics.UndefinedOsType;
            public char VolumeLetter = ' ';
            public int OptimizationResult;
        }

        [Serializable]
        class DiskInfo
        {
            /// <summary>
            /// Path is the key that joins a disk's entries from the two file sections.
            /// </summary>
            public string Path;
            public long InitialSize;
            public long ResultSize;
            public List<OsInfo> Systems = new List<OsInfo>();
            public List<VolumeInfo> Volumes = new List<VolumeInfo>();
            public int OptimizationResult;
        }

        /// <summary>
        /// Element and attribute names of the file format, shared by LoadFrom and Save; renaming
        /// one stops files written with the old name from loading.
        /// </summary>
        static string StatisticsRootSectionName = "Statistics";
        static string MachineInfoSectionName = "VirtualMachineInfo";
        static string OptimizationResultsSectionName = "OptimizationResults";
        static string VirtualDiskSectionName = "VirtualDisk";
        static string VolumeSectionName = "Volume";
        static string OsSectionName = "OS";

        static string PathAttributeName = "path";
        static string InitialSizeAttributeName = "initialSize";
        static string ResultSizeAttributeName = "resultSize";
        static string LetterAttributeName = "letter";
        static string TypeAttributeName = "type";
        static string VolumeAttributeName = "volume";
        static string ResultAttributeName = "result";
        static string StartDateAttributeName = "startTime";
        static string EndDateAttributeName = "endTime";
        static string JobIdAttributeName = "job";

        /// <summary>
        /// Given to OS records with no type, and returned by VolumeOsType for a volume without an
        /// OS.
        /// </summary>
        public static int UndefinedOsType = 0;
        public static int SuccessfulOptimizationResult = 1;

        /// <summary>
        /// Filled only by LoadFrom; each entry owns its volume and system lists.
        /// </summary>
        private List<DiskInfo> disks = new List<DiskInfo>();
        private DateTime startDateTime = DateTime.Now;
        private DateTime endDateTime = DateTime.Now;
        /// <summary>
        /// -1 means no job; a missing or unreadable job attribute also loads as -1.
        /// </summary>
        private int jobId = -1;
    }
}
