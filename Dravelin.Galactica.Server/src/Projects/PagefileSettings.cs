/*
 * Holds a pagefile's enabled flag and its minimum and maximum sizes. SetDefault assigns the
 * built-in 50/768 values, and Default reports whether the struct currently holds them.
 */
using System;

namespace Dravelin.Galactica.Server.Projects
{
    [Serializable]
    public struct PagefileSettings
    {
        #region Declarations

        public bool Enabled;
        public int MinimumSize;
        public int MaximumSize;

        private static int defaultMinimumSize = 50;
        private static int defaultMaximumSize = 768;

        #endregion

        #region Properties

        /// <summary>
        /// True only when all three fields equal what SetDefault assigns, so a disabled pagefile
        /// never counts as default.
        /// </summary>
        public bool Default
        {
            get
            {
                return (Enabled && MinimumSize == defaultMinimumSize && MaximumSize == defaultMaximumSize);
            }
        }

        #endregion

        #region Methods

        public void SetDefault()
        {
            Enabled = true;
            MinimumSize = defaultMinimumSize;
            MaximumSize = defaultMaximumSize;
        }

        #endregion
    }
}
