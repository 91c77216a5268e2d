using System;
using Infragistics.Shared;
using Infragistics.Win.UltraWinTree;
using Dravelin.Galactica.Client.Gui;
using Dravelin.Galactica.Client.Helpers;
using Dravelin.Shared;
using Dravelin.Shared.Utils;
using Dravelin.Galactica.Client.Utils;

namespace Dravelin.Galactica.Client.Objects.Net
{
    #region Domain
    /// <summary>
    /// Represents the Root Windows node or the network neighborhood
    /// </summary>
    [Serializable]
    class Domain : NetObject
    {
        /// <summary>
        /// Root of the network part of the tree.
        /// </summary>
        public Domain() : base() { }
    }
    #endregion 
}
