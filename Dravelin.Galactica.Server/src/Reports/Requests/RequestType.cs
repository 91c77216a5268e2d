/*
 * Serializable report scopes, numbered 0 to 3 in declaration order.
 */
using System;

namespace Dravelin.Galactica.Server.Reports.Requests
{
	[Serializable]
	public enum RequestType
	{
		LatestOptimization,
		All,
		ByJobs,
		ByProjectMachines
	}
}
