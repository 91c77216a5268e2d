using System;

namespace Dravelin.Galactica.Server.Jobs
{
	public enum JobRecurrenceType
	{
		Once,
		EveryDay,
		EveryWeek,
		EveryMonth,
		EveryYear
	}

	/// <summary>
	/// Last follows Fourth, so it selects the final occurrence in a month.
	/// </summary>
	public enum JobDayOccurence
	{
		First,
		Second,
		Third,
		Fourth,
		Last
	}

	/// <summary>
	/// Values are the client's day combo values. DayOfWeek is the plain "day" item (any day); the
	/// daily recurrence also stores it for the "every N days" form.
	/// </summary>
	public enum JobDayType
	{
		DayOfWeek = 0,
		Weekday = 1,
		WeekendDay = 2,
		Monday = 3,
		Tuesday = 4,
		Wednesday = 5,
		Thursday = 6,
		Friday = 7,
		Saturday = 8,
		Sunday = 9
	}

	/// <summary>
	/// Values are the client's month combo values, January being 0.
	/// </summary>
	public enum JobMonth
	{
		January = 0,
		February = 1,
		March = 2,
		April = 3,
		May = 4,
		June = 5,
		July = 6,
		August = 7,
		September = 8,
		October = 9,
		November = 10,
		December = 11
	}

	/// <summary>
	/// Bits of JobRecurrenceSettings.WeekDaysPattern; each day's bit is 1 shifted by its
	/// System.DayOfWeek value.
	/// </summary>
	[Flags]
	public enum JobWeekDaysPattern
	{
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64
	}
}
