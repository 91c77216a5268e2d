#region Using Directives


#endregion

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of repository
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Repository id
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Repository folder path
        /// </summary>
        string FolderPath { get; set; }
    }
}
