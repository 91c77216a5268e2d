using System;

namespace Dravelin.Galactica.Server.Common
{
	/// <summary>
	/// Represents time and result information about
	/// performed optimization.
	/// </summary>
	[Serializable]
	public struct OptimizationResult
	{
		/// <summary>
		/// Date of optimization.
		/// </summary>
		public DateTime Date;

		/// <summary>
		/// Optimization result.
		/// </summary>
		public bool Result;

		/// <summary>
		/// Result holds whether the optimization succeeded, taken at Date.
		/// </summary>
		public OptimizationResult(DateTime date, bool result)
		{
			Date = date;
			Result = result;
		}
	}
}
