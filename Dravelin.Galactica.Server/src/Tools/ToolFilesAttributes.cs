using System;

namespace Dravelin.Galactica.Server.Tools
{
    /// <summary>
    /// The executable file of a tool.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed internal class ToolExeFileAttribute : Attribute
    {
        private readonly string fileName;

        public ToolExeFileAttribute(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName
        {
            get { return fileName; }
        }
    }

    /// <summary>
    /// The files a tool needs beside its executable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    sealed internal class ToolAdditionalFilesAttribute : Attribute
    {
        private readonly string[] fileNames;

        public ToolAdditionalFilesAttribute(string[] fileNames)
        {
            this.fileNames = fileNames;
        }

        public string[] FileNames
        {
            get { return fileNames; }
        }
    }
}
