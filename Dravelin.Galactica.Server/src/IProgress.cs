using System;

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface of operation progress
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// Operation id
        /// </summary>
        int OperationID { get; set; }

        /// <summary>
        /// Operation description
        /// </summary>
        string OperationDecription { get; set; }

        /// <summary>
        /// Total progress indication
        /// </summary>
        int TotalIndication { get; set; }

        /// <summary>
        /// Current progress indication
        /// </summary>
        int CurrentIndication { get; set; }

        /// <summary>
        /// True if operation is finished
        /// </summary>
        bool IsFinished { get; set; }
    }
}
