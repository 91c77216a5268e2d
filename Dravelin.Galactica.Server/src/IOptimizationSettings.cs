using System.Collections;
using Dravelin.Galactica.Server.Projects;
using System;

namespace Dravelin.Galactica.Server
{
    /// <summary>
    /// Interface fo optimization settings
    /// </summary>
    public interface IOptimizationSettings
    {
        /// <summary>
        /// Check if optimization is enabled for the specified section and mask index
        /// </summary>
        /// <param name="maskIndex">Index of the mask or setting</param>
        /// <param name="flag">Optimization setting comparison mask, if 0 then flag is used</param>
        bool OperationEnabled(int maskIndex, byte flag);

        /// <summary>
        /// Set if optimization is enabled for the specified section and mask index
        /// </summary>
        /// <param name="maskIndex">Index of the mask or setting</param>
        /// <param name="flag">Optimization setting mask, should be non zero</param>
        /// <param name="value">Operation status</param>
        void SetOperationEnabled(int maskIndex, byte flag, bool value);

        /// <summary>
        /// Junk file masks which will be deleted
        /// </summary>
        ArrayList JunkFileMasks { get; }

        /// <summary>
        /// Pagefile settings
        /// </summary>
        PagefileSettings Pagefile { get; set; }

        /// <summary>
        /// Compare two optimization settings
        /// </summary>
        /// <param name="obj">IOptimizationSettings</param>
        bool EqualTo(IOptimizationSettings obj);
    }
}
