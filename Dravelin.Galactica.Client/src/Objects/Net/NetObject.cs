/*
 * Abstract base for network objects that holds a NetResource and takes its Name from that
 * resource's remote name.
 */
using System;

namespace Dravelin.Galactica.Client.Objects.Net
{
    [Serializable]
    abstract class NetObject
    {
        private NetResource netResource;

        public NetResource NetResource
        {
            set
            {
                this.netResource = value;
            }
            get
            {
                return this.netResource;
            }
        }

        /// <summary>
        /// Reads netResource directly, so NetResource must be set first or this throws
        /// NullReferenceException.
        /// </summary>
        public virtual String Name
        {
            get
            {
                return netResource.RemoteName;
            }
        }
    }
}
