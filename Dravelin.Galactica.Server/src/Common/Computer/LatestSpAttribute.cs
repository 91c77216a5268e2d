using System;

namespace Dravelin.Galactica.Server.Common.Computer
{
    /// <summary>
    /// Attribute is used to specify last version of service package for the OS version
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    internal class LatestSpAttribute: Attribute
    {
        /// <summary>
        /// Number of service pack
        /// </summary>
        private int number;


        /// <summary>
        /// Constructor with number of service pack
        /// </summary>
        /// <param name="number">Number of service pack</param>
        public LatestSpAttribute(int number)
        {
            // Marks an OsVersion field with the highest service pack number expected for that OS.
            this.number = number;
        }

        /// <summary>
        /// Service pack number
        /// </summary>
        public int Number
        {
            get { return number; }
        }
    }
}
