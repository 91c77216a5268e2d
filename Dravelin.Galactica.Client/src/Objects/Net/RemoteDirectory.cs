/*
 * Wraps a mutable full path; Repository extends it with an integer Id. ProfilesTreeView pairs that
 * Id with its project's id to build the RepositoryId used to ask the server for a repository's
 * machines.
 */
#region Using Directives


#endregion Using Directives

namespace Dravelin.Galactica.Client.Objects.Net
{
    #region Classes

    internal class RemoteDirecory
    {
        #region Constructor

        internal RemoteDirecory(string fullPath)
        {
            this.fullPath = fullPath;
        }

        #endregion Constructor

        #region Methods

        internal string FullPath { get { return fullPath; } set { fullPath = value; } }

        #endregion Methods

        #region Fields

        private string fullPath;

        #endregion Fields
    }

    #endregion Classes

    #region Classes

    internal class Repository : RemoteDirecory
    {
        #region Constructor

        internal Repository(string directory) : base(directory)
        {
        }

        #endregion Constructor

        #region Methods

        /// <summary>
        /// Assigned by callers; zero until set.
        /// </summary>
        internal int Id { get { return id; } set { id = value; } }

        #endregion Methods

        #region Fields
        private int id;
        #endregion Fields
    }

    #endregion Classes
}
