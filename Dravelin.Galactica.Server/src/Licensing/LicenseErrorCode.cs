/*
 * Serializable license limit codes, numbered 0 to 3 in declaration order.
 */
using System;

namespace Dravelin.Galactica.Server.Licensing
{
	[Serializable]
	public enum LicenseErrorCode
	{
		OptimizationsCount,
		RestrictRepositoriesCount,
		RestrictProjectsCount,
		RestrictOptimizationsCountInOneRun
	}
}
