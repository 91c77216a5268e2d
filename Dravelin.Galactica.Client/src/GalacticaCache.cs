#region Using Directives

using Dravelin.Galactica.Client.Tools;

#endregion

namespace Dravelin.Galactica.Client
{
    #region Classes

    /// <summary>
    /// Objects the whole client shares for its lifetime.
    /// </summary>
    internal sealed class GalacticaCache
    {
        #region Fields

        private static GalacticaCache current;

        private readonly OptimizeCommandManager optimizeCommandManager = new OptimizeCommandManager();

        #endregion Fields

        #region Constructor

        private GalacticaCache()
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The one cache, created on first use.
        /// </summary>
        public static GalacticaCache Current
        {
            get
            {
                if (current == null)
                {
                    current = new GalacticaCache();
                }
                return current;
            }
        }

        /// <summary>
        /// The client's runner of OptimizeTool commands.
        /// </summary>
        public OptimizeCommandManager OptimizeCommandManager
        {
            get { return optimizeCommandManager; }
        }

        #endregion Properties
    }

    #endregion Classes
}
