using System;

namespace Dravelin.Galactica.Server.Events
{
    /// <summary>
    /// Enumerates possible completion status
    /// </summary>
    [Serializable]
    public enum CompletedProgressStatus
    {
        /// <summary>
        /// Numeric values 0, 1 and 2 are stored as integers in the statistics files, so reordering
        /// the members changes the meaning of existing files.
        /// </summary>
        Success,
        SuccessWithWarnings,
        Failed
    }
}
