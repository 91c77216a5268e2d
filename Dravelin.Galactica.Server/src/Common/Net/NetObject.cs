/*
 * Abstract base for objects holding a NetResource; Name reads its RemoteName, so NetResource must
 * be set first.
 */
using System;

namespace Dravelin.Galactica.Server.Common.Net
{
    [Serializable]
	abstract class NetObject
	{
		private NetResource netResource;

		public NetResource NetResource
		{
			get
			{
				return netResource;
			}
			set
			{
				netResource = value;
			}
		}

		public virtual string Name
		{
			get
			{
				return netResource.RemoteName;
			}
		}

		protected NetObject()
		{
		}
	}
}
