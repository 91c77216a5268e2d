namespace Dravelin.Galactica.Client.Objects.Net
{
    #region Classes

    /// <summary>
    /// A virtual machine file (.vmx or .vmc) found in a shared or local folder.
    /// </summary>
    internal class SharedFile
    {
        #region Constructor

        internal SharedFile(string path2File)
        {
            this.path2File = path2File;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Full path of the file, local or UNC.
        /// </summary>
        internal string Path2File { get { return path2File; } }

        #endregion Properties

        #region Fields

        private readonly string path2File;

        #endregion Fields
    }

    #endregion Classes
}
