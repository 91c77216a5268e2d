/*
 * Serializable struct of recurrence fields; as a value type it is copied on assignment.
 */
using System;

namespace Dravelin.Galactica.Server.Jobs
{
	[Serializable]
	public struct JobRecurrenceSettings
	{
		public JobRecurrenceType RecurrenceType;
		public DateTime EndDate;
		public int DayNumber;

		public JobDayType DayType;
		public JobDayOccurence DayOccurence;

		public int WeekNumber;
		/// <summary>
		/// For example, Monday and Friday give 2 | 32 = 34.
		/// </summary>
		public int WeekDaysPattern;

		public int MonthNumber;
		public JobMonth Month;
	}
}
