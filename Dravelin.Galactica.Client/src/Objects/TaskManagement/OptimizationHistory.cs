using System.Collections;

namespace Dravelin.Galactica.Client.Objects.TaskManagement
{
	/// <summary>
	/// Summary description for OptimizationHistory.
	/// </summary>
	internal class OptimizationHistory : ArrayList
	{
		/// <summary>
		/// Typed only at compile time; calls through an ArrayList reference still accept any
		/// object.
		/// </summary>
		public int Add(Task value)
		{
			return base.Add (value);
		}
	}
}
